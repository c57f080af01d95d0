// Stand-in for the SMTP server the bug and cheater reports mail to: the SmtpServer package on 127.0.0.1 with STARTTLS.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Smtp.Headless
{
    /// <summary>
    /// The SMTP stand-in the reports mail to: the SmtpServer package on 127.0.0.1, offering STARTTLS with the
    /// certificate that .ci/run makes and this machine trusts. Start returns the port it listens on.
    /// </summary>
    public static class MailServer
    {
        public const string CertificatePath = "/usr/local/share/ca-certificates/snails-smtp.crt";
        public const string KeyPath = "/etc/ssl/private/snails-smtp.key";

        private static readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
        private static SmtpServer.SmtpServer _server;

        /// <summary>Each mail received so far, as its raw text.</summary>
        public static IReadOnlyList<string> Received => _received.ToList();

        private static int _port;

        public static int Start()
        {
            if (_server != null)
            {
                return _port;
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ISmtpServerOptions options = new SmtpServerOptionsBuilder().ServerName("127.0.0.1")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).IsSecure(false)
                    .Certificate(X509Certificate2.CreateFromPemFile(CertificatePath, KeyPath)))
                .Build();
            SmtpServer.ComponentModel.ServiceProvider services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(new Store());
            _server = new SmtpServer.SmtpServer(options, services);
            _server.StartAsync(CancellationToken.None);
            // Ready once it accepts a connection.
            for (int i = 0; i < 200; i++)
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); break; }
                catch (SocketException) { Thread.Sleep(10); }
            }
            Console.WriteLine("SMTP stand-in listening on 127.0.0.1:" + port);
            return _port = port;
        }

        private sealed class Store : MessageStore
        {
            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, System.Buffers.ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                string mail = Encoding.UTF8.GetString(System.Buffers.BuffersExtensions.ToArray(buffer));
                _received.Enqueue(mail);
                string subject = mail.Split('\n').FirstOrDefault(l => l.StartsWith("Subject:", StringComparison.Ordinal))?.Trim();
                Console.WriteLine("SMTP stand-in received a mail to " + string.Join(", ", transaction.To.Select(t => t.User + "@" + t.Host)) + ": " + subject);
                return Task.FromResult(SmtpResponse.Ok);
            }
        }
    }
}
