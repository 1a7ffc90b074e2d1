/*
 * Maps string keys to registered nodes by consistent hashing. Each real node is placed on a sorted
 * ring at ReplicaSize virtual points, hashed from "key#1" to "key#N". Dispatch goes clockwise from
 * a key's hash to the next virtual point. Nodes and lookups must be hashed by the same
 * HashCalculator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Mirorel.Enterprise {
	public class ConsistentHashRing {
		private SortedDictionary<uint, HashVirtualNode> virtualNodes;
		private SortedDictionary<uint, IHashNode> realNodes;

		public int ReplicaSize { get; set; }
		public IHashCalculator HashCalculator { get; set; }

		public ConsistentHashRing() {
			this.virtualNodes = new SortedDictionary<uint, HashVirtualNode>();
			this.realNodes = new SortedDictionary<uint, IHashNode>();
			this.ReplicaSize = 100;
			this.HashCalculator = new MD5HashCalculator();
		}

		public bool AddNode(IHashNode node) {
			var hash = this.HashCalculator.Calculate(node.Key);
			// A node is rejected when its own hash matches a real or virtual node already on the
			// ring.
			if (this.realNodes.ContainsKey(hash) || this.virtualNodes.ContainsKey(hash)) { return false; }
			this.realNodes.Add(hash, node);
			for (var i = 1; i <= this.ReplicaSize; i++) {
				var vnode = new HashVirtualNode { Key = $"{node.Key}#{i}", RealNode = node };
				this.virtualNodes.Add(this.HashCalculator.Calculate(vnode.Key), vnode);
			}
			return true;
		}

		public void RemoveNode(IHashNode node) {
			var hash = this.HashCalculator.Calculate(node.Key);
			// Virtual keys are rebuilt from the current ReplicaSize, so it must match the value
			// used when the node was added.
			for (var i = 1; i <= this.ReplicaSize; ++i) {
				var key = $"{node.Key}#{i}";
				var vhash = this.HashCalculator.Calculate(key);
				if (this.virtualNodes.ContainsKey(vhash)) { this.virtualNodes.Remove(vhash); }
			}
			if (this.realNodes.ContainsKey(hash)) { this.realNodes.Remove(hash); }
		}

		public IHashNode Dispatch(string key) {
			if(this.virtualNodes == null || this.virtualNodes.Count == 0) { return null; }
			var hash = this.HashCalculator.Calculate(key);
			HashVirtualNode vnode = null;
			// Example: with virtual hashes 10, 50 and 90, hash 60 goes to 90, and hash 95 wraps
			// around to 10.
			foreach(var khash in this.virtualNodes.Keys) {
				if(khash >= hash) { vnode = this.virtualNodes[khash]; break; }
			}
			if(vnode == null) { vnode = this.virtualNodes.First().Value; }
			return vnode.RealNode;
		}

		public IHashNode GetRealNode(string key) {
			var hash = this.HashCalculator.Calculate(key);
			return this.realNodes.ContainsKey(hash) ? this.realNodes[hash] : null;
		}

		private class HashVirtualNode : IHashNode {
			public string Key { get; set; }
			public IHashNode RealNode { get; set; }
		}

		public class MD5HashCalculator : IHashCalculator {
			public uint Calculate(string key) {
				return (uint)(key.CalculateHashWithMD5().GetHashCode());
			}
		}

		public interface IHashCalculator {
			uint Calculate(string key);
		}

		public interface IHashNode {
			string Key { get; set; }
		}
	}
}
