/*
 * Checks the project-model services without any device traffic. Pairs of a machine and a
 * monitoring device are added, then machine names, abnormal conditions, deletion, the pair limit,
 * communication-setting changes and offered slave addresses are exercised and read back from the
 * project. All four services share the one ProjectService built in the constructor, so a change
 * made through one is seen through the others. ItemChanged raises are counted in a field that a
 * test sets to zero just before the call it measures. Only the save test creates a project on
 * disk.
 */
using System.Net;
using DDTool.Application.Config;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class ModelTests : IDisposable
    {
        private readonly TempFolder folder = new();
        private readonly ProjectService projectService;
        private readonly MachineService machineService;
        private readonly MachineAndMonitoringDevicesService machineAndMonitoringDevicesService;
        private readonly MonitoringDeviceService monitoringDeviceService;
        private int itemChangedCount;

        public ModelTests()
        {
            projectService = NewProjectService();
            machineService = new MachineService(projectService);
            machineAndMonitoringDevicesService = new MachineAndMonitoringDevicesService(projectService, machineService);
            monitoringDeviceService = new MonitoringDeviceService(projectService);
            machineAndMonitoringDevicesService.ItemChanged += (s, e) => itemChangedCount++;
        }

        public void Dispose() => folder.Dispose();

        private ProjectService NewProjectService()
        {
            return new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), new UserConfigService(new XmlSerializer(), folder.Path));
        }

        /// <summary>
        /// Adds the pair and returns its Id, found by device reference; the tests pass this Id
        /// where a machine id is asked for, and one test asserts GetMachineId returns that same
        /// value.
        /// </summary>
        private Guid Add(string machineName, IMonitoringDevice device)
        {
            machineAndMonitoringDevicesService.AddNewItem(machineName, device);
            return projectService.Project.MachineAndMonitoringDevices.Items.Single(i => i.MonitoringDevice == device).Id;
        }

        [Fact]
        public void PairsOfEveryFamilyAreSavedAndOpenedAgain()
        {
            projectService.CreateNewProject(folder.Path, "Line1");
            IMonitoringDevice[] devices = [new K6cm(K6cmModels.K6cm01), new K6pm(K6pmModels.Model01), new K7dd(K7ddModels.Model01), new K7ge(K7geModels.Model01), new K7tm(K7tmModels.Model01)];
            for (var i = 0; i < devices.Length; i++)
            {
                devices[i].IsInitialSettingsCompleted = true;
                (devices[i] as IModbusRtuSlave)?.SlaveAddress.SetValue(10 + i);
                Add("M" + i, devices[i]);
            }
            var machineId = projectService.Project.MachineAndMonitoringDevices.Items[0].Id;
            machineService.AddAbnormalCondition(machineId, "Bearing", "Wear");
            Assert.True(projectService.Save());

            var reopened = NewProjectService();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            var items = reopened.Project.MachineAndMonitoringDevices.Items;
            // Items must come back in the order they were added, since index i is matched to
            // devices[i].
            Assert.Equal(devices.Length, items.Count);
            for (var i = 0; i < devices.Length; i++)
            {
                var device = items[i].MonitoringDevice;
                Assert.Equal("M" + i, items[i].Machine.Name);
                Assert.IsType(devices[i].GetType(), device);
                Assert.Equal(devices[i].Id, device.Id);
                Assert.True(device.IsInitialSettingsCompleted);
                // No IP address is set before saving, so this checks the address each device holds
                // without one.
                Assert.Equal(IPAddress.Loopback, device.IpAddress);
                if (device is IModbusRtuSlave slave) { Assert.Equal(10 + i, slave.SlaveAddress.Value); }
            }
            var condition = Assert.Single(reopened.Project.MachineAndMonitoringDevices.GetItem(machineId)!.Machine.AbnormalConditions.Items);
            Assert.Equal(("Bearing", "Wear"), (condition.PartsName, condition.AbnormalName));
        }

        [Fact]
        public void MachineIsRenamedButNotToAnotherMachinesNameOrEmpty()
        {
            var first = Add("A", new K7dd(K7ddModels.Model01));
            Add("B", new K6pm(K6pmModels.Model01));

            // A name already used by another machine, or an empty one, is refused.
            Assert.False(machineService.CanChangeMachineName(first, "B"));
            Assert.False(machineService.CanChangeMachineName(first, ""));
            // Changing it anyway is ignored without an error: the name stays "A".
            machineService.ChangeMachineName(first, "B");
            Assert.Equal("A", projectService.Project.MachineAndMonitoringDevices.GetItem(first)!.Machine.Name);

            itemChangedCount = 0;
            machineService.ChangeMachineName(first, "C");
            Assert.Equal("C", projectService.Project.MachineAndMonitoringDevices.GetItem(first)!.Machine.Name);
            // An applied rename raises ItemChanged exactly once.
            Assert.Equal(1, itemChangedCount);
        }

        [Fact]
        public void AbnormalConditionsAreAddedRenamedAndDeleted()
        {
            var machineId = Add("A", new K7dd(K7ddModels.Model01));
            var machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)!.Machine;
            machineService.AddAbnormalCondition(machineId, "Bearing", "Wear");
            machineService.AddAbnormalCondition(machineId, "Bearing", "Crack");

            // A duplicate part and abnormality pair, an empty part or an empty abnormality is
            // refused; Wear and Crack on the same part are distinct.
            Assert.False(machineService.CanAddAbnormalCondition(machineId, "Bearing", "Wear"));
            Assert.False(machineService.CanAddAbnormalCondition(machineId, "", "Wear"));
            Assert.False(machineService.CanAddAbnormalCondition(machineId, "Bearing", ""));
            // Adding the duplicate is ignored rather than throwing, so the count stays 2.
            machineService.AddAbnormalCondition(machineId, "Bearing", "Wear");
            Assert.Equal(2, machine.AbnormalConditions.Items.Count);

            var wear = machine.AbnormalConditions.Items[0];
            // Both lookups map a condition Id back to its owner, and both give the pair's Id.
            Assert.Equal(machineId, machineService.GetMachineId(wear.Id));
            Assert.Equal(machineId, machineAndMonitoringDevicesService.GetMachineAndMonitoringDeviceId(wear.Id));
            // A rename onto the pair the other condition already holds, Bearing and Crack, is
            // ignored.
            machineService.RenameAbnormalCondition(machineId, wear.Id, "Bearing", "Crack");
            Assert.Equal("Wear", wear.AbnormalName);
            // A new pair is applied in place, on the same condition object.
            machineService.RenameAbnormalCondition(machineId, wear.Id, "Shaft", "Bend");
            Assert.Equal(("Shaft", "Bend"), (wear.PartsName, wear.AbnormalName));

            itemChangedCount = 0;
            machineService.DeleteAbnormalCondition(machineId, wear.Id);
            Assert.Null(machine.AbnormalConditions.GetItem(wear.Id));
            Assert.Single(machine.AbnormalConditions.Items);
            Assert.Equal(1, itemChangedCount);
        }

        [Fact]
        public void PairIsDeleted()
        {
            var first = Add("A", new K7ge(K7geModels.Model01));
            var second = Add("B", new K7tm(K7tmModels.Model01));
            itemChangedCount = 0;

            machineAndMonitoringDevicesService.DeleteItem(first);

            // Only the second pair is left, with its Id unchanged.
            Assert.Equal(second, Assert.Single(projectService.Project.MachineAndMonitoringDevices.Items).Id);
            Assert.Equal(1, itemChangedCount);
        }

        [Fact]
        public void PairBeyondTheMaximumOrWithADuplicateNameIsRefused()
        {
            for (var i = 0; i < MachineAndMonitoringDevicesService.MaxMachineAndMonitoringDevices; i++)
            {
                Assert.False(machineAndMonitoringDevicesService.IsMaxDevice());
                // Even below the limit, an empty name on the first pass and the existing "M0" on
                // later passes are refused.
                Assert.False(machineAndMonitoringDevicesService.CanAddItem(i > 0 ? "M0" : ""));
                Add("M" + i, new K6cm(K6cmModels.K6cm01));
            }

            // At the maximum count any new name is refused, and AddNewItem leaves the count
            // unchanged.
            Assert.True(machineAndMonitoringDevicesService.IsMaxDevice());
            Assert.False(machineAndMonitoringDevicesService.CanAddItem("New"));
            machineAndMonitoringDevicesService.AddNewItem("New", new K6cm(K6cmModels.K6cm01));
            Assert.Equal(MachineAndMonitoringDevicesService.MaxMachineAndMonitoringDevices, projectService.Project.MachineAndMonitoringDevices.Items.Count);
        }

        [Fact]
        public void ConfirmedChangeIsAppliedAndUndoesCompletion()
        {
            var k7dd = new K7dd(K7ddModels.Model01) { IsCommunicationSettingsCompleted = true };
            var slaveAddress = k7dd.SlaveAddress;
            // Confirmation is asked while communication settings are marked completed; once the
            // change clears that flag, the same check for 5 asks none.
            Assert.True(monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.SlaveAddress), 300));

            monitoringDeviceService.ModifyCommunicationSettings<K7dd>(k7dd, nameof(K7dd.SlaveAddress), 300);

            // The change is written into the existing SlaveAddress object, and 300 is stored as
            // 247, the highest Modbus slave address.
            Assert.Same(slaveAddress, k7dd.SlaveAddress);
            Assert.Equal(247, k7dd.SlaveAddress.Value);
            Assert.False(k7dd.IsCommunicationSettingsCompleted);
            Assert.False(monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(k7dd, nameof(K7dd.SlaveAddress), 5));
        }

        [Fact]
        public void SlaveAddressOfAnotherDeviceAtTheSameIpIsNotOffered()
        {
            var k7dd = new K7dd(K7ddModels.Model01);
            var k7ge = new K7ge(K7geModels.Model01);
            k7ge.SlaveAddress.SetValue(2);
            Add("A", k7dd);
            Add("B", k7ge);

            // Neither device gets an IP address here, so they share the same one; the K7GE already
            // holds 2, so the K7DD's offered list starts at 1 and lacks 2.
            var addresses = machineAndMonitoringDevicesService.GetValidSlaveAddresses(k7dd).ToList();

            Assert.Equal(1, addresses[0]);
            Assert.DoesNotContain(2, addresses);
            // A device's own address is still offered to it.
            Assert.Contains(2, machineAndMonitoringDevicesService.GetValidSlaveAddresses(k7ge));
        }
    }
}
