/*
 * Starts a throwaway slapd server on a free loopback port, seeded from LDIF with two inetOrgPerson
 * entries under ou=People and one groupOfNames under ou=Groups, and checks what
 * ActiveDirectorySearcher reads back from it. The Slapd fixture is built once for the test class
 * by xUnit. It writes a config file and the seed into a fresh temp folder, loads the seed with
 * slapadd before the server starts, and polls the port until it accepts connections. Dispose kills
 * the process named in the pid file and removes the folder. The test checks user names, mail,
 * group names, and that every Id parses as a Guid and repeats across two reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Talbenor.Web.Security;
using Xunit;

namespace Talbenor.Web.UI.Tests.Security
{
    /// <summary>
    /// The directory harvest's reading side against a real slapd (Debian's package) started on
    /// 127.0.0.1 for these tests and seeded with two users and a group.
    /// </summary>
    public class ActiveDirectorySearcherTests : IClassFixture<ActiveDirectorySearcherTests.Slapd>
    {
        /// <summary>
        /// xUnit passes the same fixture instance to every test in this class, so the server starts
        /// once for the class.
        /// </summary>
        private readonly Slapd m_slapd;

        public ActiveDirectorySearcherTests(Slapd slapd)
        {
            m_slapd = slapd;
        }

        [Fact]
        public void HarvestReadsUsersAndGroupsWithTheDirectoryIds()
        {
            // The address is the bare host and port with no scheme, and the port is the one the
            // fixture picked when it was constructed.
            var searcher = new ActiveDirectorySearcher("127.0.0.1:" + m_slapd.Port);

            // Sorting fixes the order, so index 1 below is the seeded user that carries a mail
            // attribute; the other user has none.
            var users = searcher.GetUsers("ou=People,dc=example,dc=org").OrderBy(u => u.UserName).ToList();
            var roles = searcher.GetRoles("ou=Groups,dc=example,dc=org").ToList();

            Assert.Equal(new[] { "asmith", "jdoe" }, users.Select(u => u.UserName));
            // The mail is compared with its case intact, so the searcher must return the attribute
            // without lowercasing it.
            Assert.Equal("JDoe@example.org", users[1].Email);
            Assert.All(users, u => Assert.True(Guid.TryParse(u.Id, out _)));
            Assert.Equal(new[] { "Planners" }, roles.Select(r => r.Name));
            Assert.True(Guid.TryParse(roles[0].Id, out _));
            // A second search must give the same Ids in the same sorted order, so an Id cannot be
            // generated afresh on each call.
            Assert.Equal(users.Select(u => u.Id), searcher.GetUsers("ou=People,dc=example,dc=org").OrderBy(u => u.UserName).Select(u => u.Id));
        }

        public sealed class Slapd : IDisposable
        {
            /// <summary>
            /// Entries are separated by blank lines, and each parent comes before its children
            /// because slapadd adds entries in file order. Only one user has mail, and the group
            /// lists one member.
            /// </summary>
            private const string Seed =
                "dn: dc=example,dc=org\nobjectClass: dcObject\nobjectClass: organization\no: Example\ndc: example\n\n" +
                "dn: ou=People,dc=example,dc=org\nobjectClass: organizationalUnit\nou: People\n\n" +
                "dn: ou=Groups,dc=example,dc=org\nobjectClass: organizationalUnit\nou: Groups\n\n" +
                "dn: uid=jdoe,ou=People,dc=example,dc=org\nobjectClass: inetOrgPerson\nuid: jdoe\ncn: John Doe\nsn: Doe\nmail: JDoe@example.org\n\n" +
                "dn: uid=asmith,ou=People,dc=example,dc=org\nobjectClass: inetOrgPerson\nuid: asmith\ncn: Ann Smith\nsn: Smith\n\n" +
                "dn: cn=Planners,ou=Groups,dc=example,dc=org\nobjectClass: groupOfNames\ncn: Planners\nmember: uid=jdoe,ou=People,dc=example,dc=org\n";

            private readonly string m_folder;

            public Slapd()
            {
                // A new Guid per fixture gives each run its own folder and database.
                m_folder = Path.Combine(Path.GetTempPath(), "slapd-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(m_folder, "db"));
                string conf = Path.Combine(m_folder, "slapd.conf");
                // The config loads the schemas that inetOrgPerson needs, loads the mdb backend as
                // a module, and uses the seed's root as the suffix. The trailing empty string ends
                // the file with a newline.
                File.WriteAllText(conf, string.Join("\n",
                    "include /etc/ldap/schema/core.schema",
                    "include /etc/ldap/schema/cosine.schema",
                    "include /etc/ldap/schema/inetorgperson.schema",
                    "modulepath /usr/lib/ldap",
                    "moduleload back_mdb",
                    "pidfile " + Path.Combine(m_folder, "slapd.pid"),
                    "database mdb",
                    "suffix \"dc=example,dc=org\"",
                    "directory " + Path.Combine(m_folder, "db"), ""));
                File.WriteAllText(Path.Combine(m_folder, "seed.ldif"), Seed);

                // Port 0 lets the OS choose a free port. The listener is stopped at once so slapd
                // can bind that port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();

                // slapadd writes straight into the database folder before any server runs. Run
                // throws on a nonzero exit, so a bad seed fails the fixture.
                Run("/usr/sbin/slapadd", "-f " + conf + " -l " + Path.Combine(m_folder, "seed.ldif"));
                // The -h URL binds only the loopback address. Run waits for the started process to
                // exit, which slapd does once it has detached, so it may not be listening yet.
                Run("/usr/sbin/slapd", "-f " + conf + " -h ldap://127.0.0.1:" + Port + "/");
                // This polls up to 50 times with 100 ms between tries, about 5 seconds. After that
                // the constructor returns whether or not a connection succeeded.
                for (int i = 0; i < 50 && !Listening(); i++)
                {
                    Thread.Sleep(100);
                }
            }

            public int Port { get; private set; }

            public void Dispose()
            {
                // slapd writes this file because of the pidfile line in the config. If the file is
                // absent, no process is killed.
                string pidFile = Path.Combine(m_folder, "slapd.pid");
                if (File.Exists(pidFile))
                {
                    using (Process slapd = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim())))
                    {
                        slapd.Kill();
                        // This waits up to 5 seconds for the process to end before the folder and
                        // its database files are deleted.
                        slapd.WaitForExit(5000);
                    }
                }
                Directory.Delete(m_folder, true);
            }

            private static void Run(string program, string arguments)
            {
                // UseShellExecute false starts the program directly with the given argument
                // string.
                using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new InvalidOperationException(program + " exited with " + process.ExitCode);
                    }
                }
            }

            /// <summary>
            /// Any successful connect means the server is up. A refused connection raises
            /// SocketException and yields false, and the client is disposed either way.
            /// </summary>
            private bool Listening()
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
