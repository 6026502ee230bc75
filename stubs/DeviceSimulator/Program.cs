// Stand-in for the condition-monitoring devices: a plain Modbus TCP server on 127.0.0.1.
// It knows no device family; the project's communication services give the registers their meaning.
//
// Usage: DeviceSimulator [--port N] [--registers FILE]
//   --port N          TCP port on 127.0.0.1 (default 502; 0 picks a free one)
//   --registers FILE  seed registers from lines of 'unitId address value' (# comments allowed)

using System.Runtime.InteropServices;
using DDTool.DeviceSimulator;

const string usage = "Usage: DeviceSimulator [--port N] [--registers FILE]";

var port = 502;
string? registersFile = null;
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--port" when i + 1 < args.Length && int.TryParse(args[i + 1], out var p) && p is >= 0 and <= 65535:
            port = p;
            i++;
            break;
        case "--registers" when i + 1 < args.Length:
            registersFile = args[++i];
            break;
        case "--help" or "-h":
            Console.WriteLine(usage);
            return 0;
        default:
            Console.Error.WriteLine($"Unexpected argument or missing/bad value: '{args[i]}'.");
            Console.Error.WriteLine(usage);
            return 2;
    }
}

using var simulator = new ModbusDeviceSimulator(port);
try
{
    if (registersFile != null)
        simulator.LoadRegisters(registersFile);
    simulator.Start();
}
catch (Exception e) when (e is IOException or FormatException or UnauthorizedAccessException
                              or System.Net.Sockets.SocketException)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

Console.WriteLine($"Modbus TCP device simulator listening on 127.0.0.1:{simulator.Port}. Press Ctrl+C to stop.");

var stop = new TaskCompletionSource();
void OnSignal(PosixSignalContext context)
{
    context.Cancel = true;
    stop.TrySetResult();
}
using var onInterrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
using var onTerminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
await stop.Task;
Console.WriteLine("Stopped.");
return 0;
