using System.Collections.Concurrent;
using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// Modbus requests over the shared ModbusTcpClient. Each call gets its own cancellation,
    /// registered under its cancel id while it runs: Cancel stops the calls running under the id
    /// and leaves nothing behind for the next call with the same id.
    /// </summary>
    public class ModbusCommunicationService : IModbusCommunicationService
    {
        private readonly ModbusTcpClient client;

        private readonly Dictionary<Guid, HashSet<CancellationTokenSource>> running = new();

        private readonly ConcurrentDictionary<(Guid, IPAddress), byte> kept = new();

        public ModbusCommunicationService(ModbusTcpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Option is the reply, unit id first, as upper-case hex text without separators (also for
        /// an exception reply); empty when no reply came.
        /// </summary>
        public async Task<CommunicationResults<string>> SendAsync(IPAddress ipAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId)
        {
            var results = await RequestAsync(ipAddress, unitId, [functionCode, .. data], cancelId);
            var reply = results.Option == null ? string.Empty : Convert.ToHexString([unitId, .. results.Option]);
            return CommunicationResults<string>.From(results, reply);
        }

        public async Task<CommunicationResults<ushort[]>> ReadHoldingRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort count, Guid cancelId)
        {
            var results = await RequestAsync(ipAddress, unitId, [0x03, .. ToBytes(address), .. ToBytes(count)], cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<ushort[]>.From(results);
            }
            var reply = results.Option;
            if (reply.Length != 2 + 2 * count || reply[1] != 2 * count)
            {
                return CommunicationResults<ushort[]>.From(CommunicationResults.InvalidResponse(false));
            }
            var values = new ushort[count];
            for (var i = 0; i < count; i++)
            {
                values[i] = (ushort)((reply[2 + 2 * i] << 8) | reply[3 + 2 * i]);
            }
            return CommunicationResults<ushort[]>.Succeeded(values);
        }

        public async Task<CommunicationResults> WriteSingleRegisterAsync(IPAddress ipAddress, byte unitId, ushort address, ushort value, Guid cancelId)
        {
            byte[] request = [0x06, .. ToBytes(address), .. ToBytes(value)];
            var results = await RequestAsync(ipAddress, unitId, request, cancelId);
            // The normal reply is the echo of the request.
            return results.IsAnyErrorOccured || results.Option.SequenceEqual(request) ? results : CommunicationResults.InvalidResponse(false);
        }

        public async Task<CommunicationResults> WriteMultipleRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort[] values, Guid cancelId)
        {
            byte[] request = [0x10, .. ToBytes(address), .. ToBytes((ushort)values.Length), (byte)(2 * values.Length), .. values.SelectMany(ToBytes)];
            var results = await RequestAsync(ipAddress, unitId, request, cancelId);
            // The normal reply repeats function code, address and count.
            return results.IsAnyErrorOccured || results.Option.SequenceEqual(request[..5]) ? results : CommunicationResults.InvalidResponse(false);
        }

        /// <summary>
        /// Keeps the connection to the device open for the calls made until Disconnect with the
        /// same id; true when connected. A second call with the same id and address keeps nothing more.
        /// </summary>
        public async Task<bool> ConnectAsync(IPAddress ipAddress, Guid cancelId)
        {
            if (kept.ContainsKey((cancelId, ipAddress)))
            {
                return true;
            }
            var cancellation = Begin(cancelId);
            try
            {
                var connected = await client.KeepAsync(ipAddress, cancellation.Token);
                if (connected && !kept.TryAdd((cancelId, ipAddress), 0))
                {
                    client.Release(ipAddress);
                }
                return connected;
            }
            finally
            {
                End(cancelId, cancellation);
            }
        }

        public void Disconnect(IPAddress ipAddress, Guid cancelId)
        {
            if (kept.TryRemove((cancelId, ipAddress), out _))
            {
                client.Release(ipAddress);
            }
        }

        public void Cancel(Guid cancelId)
        {
            lock (running)
            {
                if (running.TryGetValue(cancelId, out var cancellations))
                {
                    foreach (var cancellation in cancellations)
                    {
                        cancellation.Cancel();
                    }
                }
            }
        }

        private async Task<CommunicationResults<byte[]>> RequestAsync(IPAddress ipAddress, byte unitId, byte[] pdu, Guid cancelId)
        {
            var cancellation = Begin(cancelId);
            try
            {
                return await client.SendAsync(ipAddress, unitId, pdu, cancellation.Token);
            }
            finally
            {
                End(cancelId, cancellation);
            }
        }

        private CancellationTokenSource Begin(Guid cancelId)
        {
            var cancellation = new CancellationTokenSource();
            lock (running)
            {
                if (!running.TryGetValue(cancelId, out var cancellations))
                {
                    running[cancelId] = cancellations = new();
                }
                cancellations.Add(cancellation);
            }
            return cancellation;
        }

        private void End(Guid cancelId, CancellationTokenSource cancellation)
        {
            lock (running)
            {
                var cancellations = running[cancelId];
                cancellations.Remove(cancellation);
                if (cancellations.Count == 0)
                {
                    running.Remove(cancelId);
                }
            }
            cancellation.Dispose();
        }

        private static byte[] ToBytes(ushort value) => [(byte)(value >> 8), (byte)value];
    }
}
