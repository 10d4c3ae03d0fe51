using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NorraNix;
using Npgsql;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NorraNix against the services .ci/run starts on this machine: PostgreSQL on 127.0.0.1
    /// (role norranix, the databases of 002_NorraNix/sql/uids.sql) and the network link's stand-in.
    /// </summary>
    [Collection("NorraNix settings")]
    public class NorraNixServicesTests
    {
        private static void Fill(string database, long typeBits, string asset, long guid, string uid, long value)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection("Server=127.0.0.1;Port=5432;User Id=norranix;Password=norranix;Database=" + database))
            {
                connection.Open();
                foreach (string sql in new[] { "DELETE FROM uids", "DELETE FROM assets", "DELETE FROM assettypes" })
                {
                    new NpgsqlCommand(sql, connection).ExecuteNonQuery();
                }
                NpgsqlCommand type = new NpgsqlCommand("INSERT INTO assettypes (id, name, enginename, value2) VALUES (1, @name, @name, @bits)", connection);
                type.Parameters.AddWithValue("name", "texture");
                type.Parameters.AddWithValue("bits", typeBits);
                type.ExecuteNonQuery();
                NpgsqlCommand assetRow = new NpgsqlCommand("INSERT INTO assets (guid, guidname, filename, typeid) VALUES (@guid, @name, @file, 1)", connection);
                assetRow.Parameters.AddWithValue("guid", guid);
                assetRow.Parameters.AddWithValue("name", asset);
                assetRow.Parameters.AddWithValue("file", asset + ".tex");
                assetRow.ExecuteNonQuery();
                NpgsqlCommand uidRow = new NpgsqlCommand("INSERT INTO uids (name, value, asset_type_id) VALUES (@name, @value, 1)", connection);
                uidRow.Parameters.AddWithValue("name", uid);
                uidRow.Parameters.AddWithValue("value", value);
                uidRow.ExecuteNonQuery();
            }
        }

        [Fact]
        public void PopulateReadsTheEngineMiddlewareAndProjectDatabases()
        {
            NorraNix.Properties.Settings settings = NorraNix.Properties.Settings.Default;
            settings.uidDbServer = "127.0.0.1";
            settings.uidDbUser = "norranix";
            settings.uidDbPassword = "norranix";
            Fill("EngineXT", 0x100000, "EngineTex", 1, "EngineFlag", 2);
            Fill("tellaro_MiddlewareXT", 0x200000, "MiddleTex", 3, "MiddleFlag", 4);
            Fill("game_uids", 0x300000, "GameTex", 5, "GameFlag", 6);

            using (UIDDatabase uids = new UIDDatabase())
            {
                Assert.True(uids.Populate("127.0.0.1", "game_uids"));
                Assert.Equal(6, uids.Uids.Count);
                Assert.Equal(1u, uids.Uids["EngineTex"]);
                Assert.Equal(4u, uids.Uids["MiddleFlag"]);
                Assert.Equal(5u, uids.Uids["GameTex"]);

                Assert.False(uids.Populate("127.0.0.1", null));
                Assert.Empty(uids.Uids);
            }
        }

        [Fact]
        public void ChannelsWriteAndReadLinesOverTcp()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            CommsLib comms = new CommsLib();
            Assert.True(comms.Init());
            try
            {
                Assert.NotEqual(0, comms.OpenChannel(3, "127.0.0.1", port));
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    Assert.True(SpinWait.SpinUntil(() => comms.IsChannelActive(3) != 0, 5000));
                    Assert.NotEqual(0, comms.ChannelWrite(3, "hello,1"));
                    NetworkStream stream = peer.GetStream();
                    stream.ReadTimeout = 5000;
                    byte[] buffer = new byte[64];
                    int got = stream.Read(buffer, 0, buffer.Length);
                    Assert.Equal("hello,1\n", Encoding.ASCII.GetString(buffer, 0, got));

                    byte[] reply = Encoding.ASCII.GetBytes("a,b\r\nc");
                    stream.Write(reply, 0, reply.Length);
                    Assert.True(SpinWait.SpinUntil(() => comms.GetChannelPendingReads(3) == 1, 5000));
                    StringBuilder read = new StringBuilder(1024);
                    Assert.NotEqual(0, comms.ChannelRead(3, read));
                    Assert.Equal("a,b", read.ToString());
                    Assert.Equal(0, comms.ChannelRead(3, read));

                    // A line written just before the channel closes still reaches the peer.
                    Assert.NotEqual(0, comms.ChannelWrite(3, "bye"));
                    comms.CloseChannel(3);
                    got = stream.Read(buffer, 0, buffer.Length);
                    Assert.Equal("bye\n", Encoding.ASCII.GetString(buffer, 0, got));
                }
                Assert.Equal(0, comms.OpenChannel(4, "not an address", port));
            }
            finally
            {
                comms.CloseChannel(3);
                comms.Shutdown();
                listener.Stop();
            }
        }
    }
}
