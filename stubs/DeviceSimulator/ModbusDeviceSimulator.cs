// Stand-in for the condition-monitoring devices: a plain Modbus TCP server on 127.0.0.1.
// It knows no device family; the project's communication services give the registers their meaning.

using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace DDTool.DeviceSimulator;

/// <summary>
/// A Modbus TCP server on 127.0.0.1 with one bank of 65536 holding registers per unit id
/// (created on first use). Serves function codes 03 (read holding registers), 06 (write single
/// register) and 16 (write multiple registers); any other function code gets exception 01.
/// Several clients and several requests per connection are served; writes stay.
/// </summary>
public sealed class ModbusDeviceSimulator : IDisposable
{
    private const int RegisterCount = 65536;
    private const int MaxReadCount = 125;
    private const int MaxWriteCount = 123;

    private int _port;
    private readonly object _registerLock = new();
    private readonly Dictionary<byte, ushort[]> _banks = new();
    private readonly ConcurrentDictionary<TcpClient, byte> _clients = new();
    private readonly CancellationTokenSource _cts = new();
    private TcpListener? _listener;
    private bool _disposed;

    /// <param name="port">TCP port on 127.0.0.1; 0 picks a free one (see <see cref="Port"/> after <see cref="Start"/>).</param>
    public ModbusDeviceSimulator(int port = 0)
    {
        if (port < 0 || port > 65535)
            throw new ArgumentOutOfRangeException(nameof(port));
        _port = port;
    }

    /// <summary>The port listened on: the chosen one once started, else the one asked for.</summary>
    public int Port => _port;

    /// <summary>When true, requests are still accepted and read but no reply is sent (for timeout tests).</summary>
    public bool Silent { get; set; }

    /// <summary>When set, requests to this unit id are still accepted and read but get no reply (one device of several timing out).</summary>
    public byte? SilentUnitId { get; set; }

    /// <summary>Starts listening on 127.0.0.1 and serving clients in the background.</summary>
    public void Start()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (_listener != null)
            throw new InvalidOperationException("The simulator is already started.");
        var listener = new TcpListener(IPAddress.Loopback, _port);
        listener.Start();
        _listener = listener;
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _ = AcceptLoopAsync(listener, _cts.Token);
    }

    public void SetRegister(byte unitId, ushort address, ushort value)
    {
        lock (_registerLock)
            Bank(unitId)[address] = value;
    }

    public void SetRegisters(byte unitId, ushort address, params ushort[] values)
    {
        ArgumentNullException.ThrowIfNull(values);
        if (address + values.Length > RegisterCount)
            throw new ArgumentOutOfRangeException(nameof(values), "The registers run past address 65535.");
        lock (_registerLock)
            values.CopyTo(Bank(unitId), address);
    }

    public ushort GetRegister(byte unitId, ushort address)
    {
        lock (_registerLock)
            return Bank(unitId)[address];
    }

    /// <summary>
    /// Seeds registers from a text file of <c>unitId address value</c> lines (whitespace-separated,
    /// decimal). Blank lines and lines starting with # are ignored. A value may be given as
    /// 0..65535 or as a signed 16-bit number (-32768..-1, stored as its two's complement).
    /// </summary>
    public void LoadRegisters(string path)
    {
        var lineNumber = 0;
        foreach (var rawLine in File.ReadLines(path))
        {
            lineNumber++;
            var line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith('#'))
                continue;
            var parts = line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3
                || !byte.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var unitId)
                || !ushort.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var address)
                || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
                || value < short.MinValue || value > ushort.MaxValue)
            {
                throw new FormatException(
                    $"{path}({lineNumber}): expected 'unitId address value' (0..255, 0..65535, -32768..65535), got '{line}'.");
            }
            SetRegister(unitId, address, unchecked((ushort)value));
        }
    }

    /// <summary>Stops listening and closes all connections.</summary>
    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _cts.Cancel();
        _listener?.Stop();
        foreach (var client in _clients.Keys)
            client.Dispose();
        _clients.Clear();
        _cts.Dispose();
    }

    private ushort[] Bank(byte unitId)
    {
        if (!_banks.TryGetValue(unitId, out var bank))
            _banks[unitId] = bank = new ushort[RegisterCount];
        return bank;
    }

    private async Task AcceptLoopAsync(TcpListener listener, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(token).ConfigureAwait(false);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }
            client.NoDelay = true;
            _clients[client] = 0;
            if (token.IsCancellationRequested)
            {
                client.Dispose();
                return;
            }
            _ = ServeAsync(client, token);
        }
    }

    private async Task ServeAsync(TcpClient client, CancellationToken token)
    {
        try
        {
            var stream = client.GetStream();
            var header = new byte[7];
            while (!token.IsCancellationRequested)
            {
                // MBAP header: transaction id (2), protocol id (2), length (2), unit id (1).
                await stream.ReadExactlyAsync(header, token).ConfigureAwait(false);
                var protocolId = (header[2] << 8) | header[3];
                var length = (header[4] << 8) | header[5];
                if (protocolId != 0 || length < 2 || length > 254)
                    return; // not Modbus TCP: drop the connection
                var pdu = new byte[length - 1];
                await stream.ReadExactlyAsync(pdu, token).ConfigureAwait(false);

                var reply = Handle(header[6], pdu);
                if (Silent || header[6] == SilentUnitId)
                    continue;

                var frame = new byte[7 + reply.Length];
                frame[0] = header[0];
                frame[1] = header[1];
                frame[4] = (byte)((reply.Length + 1) >> 8);
                frame[5] = (byte)(reply.Length + 1);
                frame[6] = header[6];
                reply.CopyTo(frame, 7);
                await stream.WriteAsync(frame, token).ConfigureAwait(false);
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or OperationCanceledException
                                      or ObjectDisposedException or SocketException)
        {
            // client went away or the simulator was disposed
        }
        finally
        {
            _clients.TryRemove(client, out _);
            client.Dispose();
        }
    }

    /// <summary>Answers one request PDU (function code + data) with a reply PDU.</summary>
    private byte[] Handle(byte unitId, byte[] pdu)
    {
        var function = pdu[0];
        switch (function)
        {
            case 0x03:
            {
                if (pdu.Length != 5)
                    return ExceptionReply(function, 0x03);
                int address = ReadU16(pdu, 1), count = ReadU16(pdu, 3);
                if (count < 1 || count > MaxReadCount)
                    return ExceptionReply(function, 0x03);
                if (address + count > RegisterCount)
                    return ExceptionReply(function, 0x02);
                var reply = new byte[2 + 2 * count];
                reply[0] = function;
                reply[1] = (byte)(2 * count);
                lock (_registerLock)
                {
                    var bank = Bank(unitId);
                    for (var i = 0; i < count; i++)
                        WriteU16(reply, 2 + 2 * i, bank[address + i]);
                }
                return reply;
            }
            case 0x06:
            {
                if (pdu.Length != 5)
                    return ExceptionReply(function, 0x03);
                SetRegister(unitId, ReadU16(pdu, 1), ReadU16(pdu, 3));
                return pdu; // echo the request
            }
            case 0x10:
            {
                if (pdu.Length < 6)
                    return ExceptionReply(function, 0x03);
                int address = ReadU16(pdu, 1), count = ReadU16(pdu, 3), byteCount = pdu[5];
                if (count < 1 || count > MaxWriteCount || byteCount != 2 * count || pdu.Length != 6 + byteCount)
                    return ExceptionReply(function, 0x03);
                if (address + count > RegisterCount)
                    return ExceptionReply(function, 0x02);
                lock (_registerLock)
                {
                    var bank = Bank(unitId);
                    for (var i = 0; i < count; i++)
                        bank[address + i] = ReadU16(pdu, 6 + 2 * i);
                }
                return pdu[..5]; // function, address, count
            }
            default:
                return ExceptionReply(function, 0x01);
        }
    }

    private static byte[] ExceptionReply(byte function, byte code) => [(byte)(function | 0x80), code];

    private static ushort ReadU16(byte[] buffer, int offset) => (ushort)((buffer[offset] << 8) | buffer[offset + 1]);

    private static void WriteU16(byte[] buffer, int offset, ushort value)
    {
        buffer[offset] = (byte)(value >> 8);
        buffer[offset + 1] = (byte)value;
    }
}
