using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using DDTool.Application.Config;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// Modbus TCP client; the port and the timeout come from the user config. There is one
    /// connection per device IP address: the requests to one address wait for each other, the
    /// connection is opened for a request and closed after it unless it is kept (Keep / Release).
    /// After a timeout, a cancel or a broken frame the connection is closed, so no late reply is
    /// taken for the answer to the next request.
    /// </summary>
    public class ModbusTcpClient
    {
        private readonly IUserConfigService userConfigService;

        private readonly ConcurrentDictionary<IPAddress, Connection> connections = new();

        private int transactionId;

        public ModbusTcpClient(IUserConfigService userConfigService)
        {
            this.userConfigService = userConfigService;
        }

        /// <summary>
        /// Sends one request PDU (function code + data) to the unit and waits for the reply. Option
        /// is the reply PDU for a normal reply (succeeded) and for an exception reply (succeeded and
        /// invalid response); a reply that does not fit the request is an invalid response without
        /// Option. No connection or no reply within the config's timeout is a timeout.
        /// </summary>
        public async Task<CommunicationResults<byte[]>> SendAsync(IPAddress ipAddress, byte unitId, byte[] pdu, CancellationToken token)
        {
            var connection = connections.GetOrAdd(ipAddress, _ => new Connection());
            try
            {
                await connection.Lock.WaitAsync(token);
            }
            catch (OperationCanceledException)
            {
                return CommunicationResults<byte[]>.From(CommunicationResults.Canceled());
            }
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(userConfigService.TimeoutMilliseconds);
            try
            {
                var stream = await OpenAsync(ipAddress, connection, timeout.Token);

                // MBAP header: transaction id (2), protocol id 0 (2), length of unit id + PDU (2), unit id (1).
                var id = (ushort)Interlocked.Increment(ref transactionId);
                var frame = new byte[7 + pdu.Length];
                frame[0] = (byte)(id >> 8);
                frame[1] = (byte)id;
                frame[4] = (byte)((pdu.Length + 1) >> 8);
                frame[5] = (byte)(pdu.Length + 1);
                frame[6] = unitId;
                pdu.CopyTo(frame, 7);
                await stream.WriteAsync(frame, timeout.Token);

                var header = new byte[7];
                await stream.ReadExactlyAsync(header, timeout.Token);
                var length = (header[4] << 8) | header[5];
                if (header[0] != frame[0] || header[1] != frame[1] || header[2] != 0 || header[3] != 0
                    || header[6] != unitId || length < 2 || length > 254)
                {
                    connection.Close();
                    return CommunicationResults<byte[]>.From(CommunicationResults.InvalidResponse(false));
                }
                var reply = new byte[length - 1];
                await stream.ReadExactlyAsync(reply, timeout.Token);
                if (reply[0] == pdu[0])
                {
                    return CommunicationResults<byte[]>.Succeeded(reply);
                }
                if (reply[0] == (pdu[0] | 0x80))
                {
                    return CommunicationResults<byte[]>.From(CommunicationResults.InvalidResponse(), reply);
                }
                connection.Close();
                return CommunicationResults<byte[]>.From(CommunicationResults.InvalidResponse(false));
            }
            catch (Exception e) when (e is OperationCanceledException or IOException or SocketException)
            {
                connection.Close();
                return CommunicationResults<byte[]>.From(token.IsCancellationRequested ? CommunicationResults.Canceled() : CommunicationResults.Timeout());
            }
            finally
            {
                if (connection.KeepCount == 0)
                {
                    connection.Close();
                }
                connection.Lock.Release();
            }
        }

        /// <summary>
        /// Opens the connection to the device now and keeps it open between requests until as many
        /// Release calls as Keep calls were made. False when no connection could be made (the keep
        /// is then not counted).
        /// </summary>
        public async Task<bool> KeepAsync(IPAddress ipAddress, CancellationToken token)
        {
            var connection = connections.GetOrAdd(ipAddress, _ => new Connection());
            Interlocked.Increment(ref connection.KeepCount);
            try
            {
                await connection.Lock.WaitAsync(token);
            }
            catch (OperationCanceledException)
            {
                Release(ipAddress);
                return false;
            }
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(userConfigService.TimeoutMilliseconds);
            try
            {
                await OpenAsync(ipAddress, connection, timeout.Token);
                return true;
            }
            catch (Exception e) when (e is OperationCanceledException or IOException or SocketException)
            {
                connection.Close();
                Interlocked.Decrement(ref connection.KeepCount);
                return false;
            }
            finally
            {
                connection.Lock.Release();
            }
        }

        /// <summary>
        /// Ends one Keep; the last one closes the connection once no request uses it.
        /// </summary>
        public void Release(IPAddress ipAddress)
        {
            if (connections.TryGetValue(ipAddress, out var connection) && Interlocked.Decrement(ref connection.KeepCount) == 0)
            {
                _ = CloseIfNotKeptAsync(connection);
            }
        }

        private static async Task CloseIfNotKeptAsync(Connection connection)
        {
            await connection.Lock.WaitAsync();
            if (connection.KeepCount == 0)
            {
                connection.Close();
            }
            connection.Lock.Release();
        }

        private async Task<NetworkStream> OpenAsync(IPAddress ipAddress, Connection connection, CancellationToken token)
        {
            if (connection.Client == null)
            {
                connection.Client = new TcpClient(ipAddress.AddressFamily) { NoDelay = true };
                await connection.Client.ConnectAsync(ipAddress, userConfigService.ModbusTcpPort, token);
            }
            return connection.Client.GetStream();
        }

        /// <summary>
        /// The connection to one device IP address; Lock lets one request use it at a time.
        /// </summary>
        private sealed class Connection
        {
            public readonly SemaphoreSlim Lock = new(1, 1);

            public TcpClient? Client;

            public int KeepCount;

            public void Close()
            {
                Client?.Dispose();
                Client = null;
            }
        }
    }
}
