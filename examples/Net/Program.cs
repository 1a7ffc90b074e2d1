/*
 * Runs a socket controller and a client in one process on the loopback address. The client sends
 * command 1 with the text "hello". The controller's handler decodes the request and replies with
 * the same command and the text upper-cased, and the client prints the reply. The program returns
 * 1 when the client does not report itself open after Open, and 0 otherwise.
 */
using System;
using System.Text;
using Mirorel.Enterprise;
using Mirorel.Net;

namespace Mirorel.Net.Example
{
    /// <summary>
    /// A controller and a client on 127.0.0.1: one request and its reply.
    /// Usage: mono Mirorel.Net.Example.exe [port]   (default 9300)
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // A port argument that is not a number makes int.Parse throw, ending the program with
            // that exception.
            int port = args.Length > 0 ? int.Parse(args[0]) : 9300;

            using (var controller = new SocketController("127.0.0.1", port))
            {
                // Data of a request: 4 bytes command (big-endian), then the parameters.
                controller.OnControllerMessageArrived += (sender, e) =>
                {
                    // For Control(1, "hello"), the data holds 9 bytes: command 1 in the first
                    // four, then the five UTF-8 bytes of "hello" that the next line decodes.
                    uint cmd = HelperRoutines.ByteArray2UInt(e.Package.Data, 0, true);
                    string text = Encoding.UTF8.GetString(e.Package.Data, 4, e.Package.Data.Length - 4);
                    Console.WriteLine("controller: command {0}, \"{1}\"", cmd, text);
                    // The reply reuses the request's message number, command and session, and
                    // carries "HELLO" as its data.
                    controller.ReplyRequest(e.Package.MsgNo, cmd, e.Session, Encoding.UTF8.GetBytes(text.ToUpperInvariant()));
                };
                // The controller is opened before the client is created, so the client's Open has
                // a listener at this port to register with.
                controller.Open();

                using (var client = new SocketControllerClient("example-client", "127.0.0.1", port))
                {
                    client.Open();
                    if (!client.IsOpened)
                    {
                        Console.WriteLine("client: could not register at 127.0.0.1:{0}", port);
                        return 1;
                    }

                    byte[] reply = client.Control(1, Encoding.UTF8.GetBytes("hello"), 5000);
                    Console.WriteLine("client: reply \"{0}\"", Encoding.UTF8.GetString(reply));
                }
            }

            return 0;
        }
    }
}
