/*
 * Packs four fields into one 32-bit code and unpacks them: platform in bits 28–31, subsystem in
 * 22–27, module in 14–21 and code in 0–13. Comparison, equality, formatting and IConvertible all
 * work on the packed value from ToCode. CreateInstance checks each field's range. Parse checks
 * only the whole value against Minimum.
 */
using System;
using System.Security.Cryptography;

namespace Mirorel.Enterprise {
    public struct ErrorCode : IComparable, IFormattable, IConvertible, IComparable<ErrorCode>, IEquatable<ErrorCode> {
		/// <summary>
		/// The masks are disjoint and together cover all 32 bits.
		/// </summary>
		public const uint PlatformMask = 0xF0000000;
		public const uint SubsystemMask = 0x0FC00000;
		public const uint ModuleMask = 0x003FC000;
		public const uint CodeMask = 0x00003FFF;
		/// <summary>
		/// Minimum is every field set to 1: 0x10000000 | 0x00400000 | 0x00004000 | 1.
		/// </summary>
		public const uint Minimum = 0x10404001;

		public uint Platform { get; private set; }
		public uint Subsystem { get; private set; }
		public uint Module { get; private set; }
		public uint Code { get; private set; }

		public uint ToCode() {
			// Example: platform 1, subsystem 2, module 3 and code 5 give 0x10000000 | 0x00800000 |
			// 0xC000 | 5 = 0x1080C005, which is 276873221.
			return ((PlatformMask & (this.Platform<<28)) | (SubsystemMask & (this.Subsystem <<22)) | (ModuleMask & (this.Module <<14)) | (CodeMask & this.Code));
		}

        public override string ToString(){
            return this.ToCode().ToString();
        }

        public static ErrorCode Parse(uint code) {
			// Fields are not checked one by one: 0x20000000 parses to platform 2 with subsystem,
			// module and code all 0.
			if(code < Minimum) { throw new FormatException(); }
			return new ErrorCode {
				Platform = (code & PlatformMask)>>28,
				Subsystem = (code & SubsystemMask) >> 22,
				Module = (code & ModuleMask) >>14,
				Code = code & CodeMask
			};
		}

		public static ErrorCode CreateInstance(uint platformCode, uint subsystemCode, uint moduleCode, uint code) {
			// The allowed ranges are platform 1–15, subsystem 1–63, module 1–255 and code 1–16383.
			// Anything outside them throws ArgumentException.
			if(platformCode < 1 || subsystemCode < 1 || moduleCode < 1 || code < 1
				|| platformCode > 0xF || subsystemCode > 0x3F || moduleCode > 0xFF || code > CodeMask) { throw new ArgumentException(); }
			return new ErrorCode { Code = code, Module = moduleCode, Platform = platformCode, Subsystem = subsystemCode };
		}

		public static explicit operator ErrorCode(uint code) {
			return ErrorCode.Parse(code);
		}

		public static explicit operator uint(ErrorCode code) {
			return code.ToCode();
		}

		public int CompareTo(Object obj) {
			if (obj is ErrorCode) { return this.ToCode().CompareTo(((ErrorCode)obj).ToCode()); }
			// A null or non-ErrorCode argument throws ArgumentException.
			throw new ArgumentException();
		}
        
		public String ToString(String format, IFormatProvider formatProvider) {
			return this.ToCode().ToString(format, formatProvider);
		}

        public TypeCode GetTypeCode() {
            return TypeCode.UInt32;
        }

        public bool ToBoolean(IFormatProvider provider) {
            // This returns true whatever the value is.
            return true;
        }

        public byte ToByte(IFormatProvider provider) {
            // Conversions to types that cannot hold every packed code throw InvalidCastException.
            throw new InvalidCastException();
        }

        public char ToChar(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public decimal ToDecimal(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public short ToInt16(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider) {
            // The unchecked cast turns codes with platform 8 or higher negative.
            return (int)this.ToCode();
        }

        public long ToInt64(IFormatProvider provider) {
            return (long)this.ToCode();
        }

        public sbyte ToSByte(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider) {
            // float keeps 24 bits of precision, so 276873221 becomes 276873216.
            return (float)this.ToCode();
        }

        public string ToString(IFormatProvider provider) {
            return this.ToCode().ToString(provider);
        }

        public object ToType(Type conversionType, IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public UInt16 ToUInt16(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        public UInt32 ToUInt32(IFormatProvider provider) {
            return this.ToCode();
        }

        public UInt64 ToUInt64(IFormatProvider provider) {
            return (UInt64)this.ToCode();
        }

        public int CompareTo(ErrorCode other) {
            return this.ToCode().CompareTo(other.ToCode());
        }

        public bool Equals(ErrorCode other) {
            return this.CompareTo(other) == 0;
        }
    }
}
