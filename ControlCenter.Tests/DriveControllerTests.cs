/*
 * Tests DriveController against a socat serial pair. The controller's end is named COM2 in the
 * working directory, and the test keeps the other end, reading the enveloped commands that arrive
 * there through CommandReadWrite. The tilt angles the controller reads come from a temp file named
 * by TILT_SENSOR_FILE, so a test writes angles and then calls DriveByTiltingSensor once per
 * reading. xUnit builds a fresh fixture for each test and disposes it afterwards. Parallel runs
 * are turned off because the environment variable, the port names and the controller obtained
 * through Instance() are shared by every test in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ControlCenter.Communication;
using ControlCenter.Sensors;
using NetduinoRobot.Common;
using NetduinoRobot.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControlCenter.Tests
{
    /// <summary>
    /// DriveController on its configured port COM2, with the robot's end of the link held by the test.
    /// </summary>
    public class DriveControllerTests : IDisposable
    {
        /// <summary>
        /// Updates to a running command are sent as this prefix, then items of the form
        /// name;value;type joined by '#', then a closing ')'.
        /// </summary>
        const string UPDATE = "NetduinoHappyHour.Util.UpdateRunningCommand(";

        /// <summary>
        /// Holds the tilt angles as three numbers separated by spaces, which DeviceReaderTests
        /// reads as X, Y and Z.
        /// </summary>
        private readonly string _tiltFile = Path.GetTempFileName();
        private readonly SocatPair _link;
        private readonly SerialPortWrapper _robotPort;
        private readonly CommandReadWrite _robot;
        private readonly DriveController _controller;

        public DriveControllerTests()
        {
            // The file and the variable must be in place before Instance() is called, because
            // TabletEnabled is expected to be true at once; "0 0 0" makes the first readings
            // neutral.
            File.WriteAllText(_tiltFile, "0 0 0");
            Environment.SetEnvironmentVariable("TILT_SENSOR_FILE", _tiltFile);
            // The pair is made in the working directory, with one end named COM2, the port the
            // controller opens; EndB is the robot's side.
            _link = new SocatPair(Environment.CurrentDirectory, "COM2", "ROBOT");
            _robotPort = new SerialPortWrapper(_link.EndB, 9600);
            _robot = new CommandReadWrite(_robotPort);
            // Called last, so the controller finds both the port and the tilt file when it starts.
            _controller = DriveController.Instance();
        }

        public void Dispose()
        {
            // Closing comes before the link is disposed, so the IsValid false that Close sends
            // still has an open pair to go to.
            _controller.Close();
            _link.Dispose();
            File.Delete(_tiltFile);
        }

        /// <summary>
        /// The commands that reached the robot.
        /// </summary>
        private List<string> Received()
        {
            List<string> commands = new List<string>();
            // Gives the controller's writes 200 ms to arrive. BytesToRead then counts only what
            // has come so far, and anything sent later is left for the next call.
            Thread.Sleep(200);
            while (_robotPort.BytesToRead() > 0)
            {
                // Reads whole envelopes until the buffer is empty, so the list is empty when
                // nothing was sent.
                commands.Add(_robot.ReadXmlCommand());
            }
            return commands;
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// Where a link, such as one of this process's open files in /proc/self/fd, points.
        /// </summary>
        private static string LinkTarget(string path)
        {
            byte[] buffer = new byte[256];
            // readlink returns the number of bytes written, or -1 on failure, and adds no
            // terminating zero, so only that many bytes are decoded; a target longer than 256
            // bytes is cut short.
            int length = readlink(path, buffer, buffer.Length);
            // Null also covers a descriptor that closed between listing /proc/self/fd and reading
            // its link.
            return length < 0 ? null : Encoding.ASCII.GetString(buffer, 0, length);
        }

        private List<string> Tilt(string angles, int readings)
        {
            // Every reading in the loop sees the same angles, and all the commands sent during the
            // loop are gathered in one list.
            File.WriteAllText(_tiltFile, angles);
            for (int i = 0; i < readings; i++)
            {
                _controller.DriveByTiltingSensor();
            }
            return Received();
        }

        [Fact]
        public void Start_opens_the_configured_port_and_finds_the_tilt_sensor()
        {
            // Message and TabletEnabled are checked straight after Instance(), with no command
            // sent yet.
            Assert.Equal("Connected to robot", _controller.Message);
            Assert.True(_controller.TabletEnabled());
        }

        [Fact]
        public void Arrow_key_sends_the_drive_command_in_its_envelope()
        {
            // Keys.Left turns the robot on the spot: left wheel -100, right wheel 100, step
            // duration 2.
            _controller.DriveByCursor(Keys.Left);

            Thread.Sleep(200);
            // The raw bytes are read instead of using ReadXmlCommand, so the envelope itself is
            // checked. Its length field counts the whole envelope: the 15-character header, the
            // 24-character command and the 6-character close tag make 45, padded to five digits.
            byte[] sent = new byte[_robotPort.BytesToRead()];
            _robotPort.Read(sent, 0, sent.Length);
            Assert.Equal("<cmd len=00045>DriveCommand(-100,100,2)</cmd>", System.Text.Encoding.UTF8.GetString(sent));
        }

        [Fact]
        public void Reading_jobs_send_their_command_and_split_the_reply_into_items()
        {
            Dictionary<string, Func<string[]>> jobs = new Dictionary<string, Func<string[]>>
            {
                { "NetduinoHappyHour.Util.ExecutableCommands()", _controller.ExecutableCommands },
                { "NetduinoHappyHour.Util.ReadSystemConfig", _controller.ReadSystemConfig },
                { "NetduinoHappyHour.Util.ReadSystemStatus", _controller.ReadSystemStatus },
            };
            foreach (KeyValuePair<string, Func<string[]>> job in jobs)
            {
                // The reply is written before the job runs, so it is already waiting when the job
                // reads it; the job splits it at '#'.
                _robot.WriteXmlCommand("first#second");

                Assert.Equal(new[] { "first", "second" }, job.Value());
                // Received drains the port on each pass, so the next job starts with nothing left
                // over. ExecutableCommands is sent with "()", while the other two are sent
                // without.
                Assert.Equal(new[] { job.Key }, Received());
            }
        }

        [Fact]
        public void ResetSystemStatus_and_a_typed_command_are_sent_to_the_robot()
        {
            _controller.ResetSystemStatus();
            _controller.SendRemoteCommand("DisplayMessage(Hello,World)");

            // Neither call waits for a reply, and the two commands arrive in the order they were
            // sent.
            Assert.Equal(new[] { "NetduinoHappyHour.Util.ClearSystemStatus", "DisplayMessage(Hello,World)" }, Received());
        }

        [Fact]
        public void Tilting_forward_starts_both_wheels_the_dead_zone_pauses_them_and_StopDrive_stops_them()
        {
            // The angles pass a moving mean over 5 readings: -12 gives -2.4, -4.8, ... -12.
            Assert.Equal(new[] { "NetduinoHappyHour.Hardware.DriveCommandDualAsync(1000)", UPDATE + "IsPaused;true;bool)" },
                Tilt("0 -12 0", 1));
            // The second reading has a mean of -4.8, which leaves the dead zone, so the drive is
            // unpaused with both step durations at 31.
            Assert.Equal(new[] { UPDATE + "IsPaused;false;bool#StepDurationLeft;31;int#StepDurationRight;31;int)" },
                Tilt("0 -12 0", 1));
            // Readings three to five bring the mean to -12, and the fifth sends durations of 23.
            Assert.Equal(UPDATE + "StepDurationLeft;23;int#StepDurationRight;23;int)", Tilt("0 -12 0", 3)[2]);
            // A sixth reading gives the same mean, so the controller sends nothing when nothing
            // has changed.
            Assert.Empty(Tilt("0 -12 0", 1));

            // StopDrive stops the running command with IsValid false and does not read the sensor.
            _controller.StopDrive();
            Assert.Equal(new[] { UPDATE + "IsValid;false;bool)" }, Received());
            // Started again while still tilted, the new drive command is unpaused at once.
            Assert.Equal(new[] { "NetduinoHappyHour.Hardware.DriveCommandDualAsync(1000)", UPDATE + "IsPaused;true;bool)",
                UPDATE + "IsPaused;false;bool#StepDurationLeft;23;int#StepDurationRight;23;int)" }, Tilt("0 -12 0", 1));
            // With 0 the mean falls to -9.6, -7.2, -4.8 and then -2.4; only the fourth is back in
            // the dead zone and pauses the drive. The first reading of -2.4 also paused it, so the
            // zone's edge lies between 2.4 and 4.8.
            Assert.Equal(UPDATE + "IsPaused;true;bool)", Tilt("0 0 0", 4)[3]);
        }

        [Fact]
        public void Close_sends_IsValid_false_and_releases_the_port()
        {
            // pty is the terminal behind the controller's end. While the controller holds the port
            // open, one of this process's descriptors links to it.
            string pty = LinkTarget(_link.EndA);
            Assert.Contains(pty, Directory.GetFileSystemEntries("/proc/self/fd").Select(LinkTarget));

            _controller.Close();

            Assert.Equal(new[] { UPDATE + "IsValid;false;bool)" }, Received());
            // After Close, no descriptor of the process links to that terminal.
            Assert.DoesNotContain(pty, Directory.GetFileSystemEntries("/proc/self/fd").Select(LinkTarget));
        }

        [Fact]
        public void Tilting_sideways_alone_turns_on_the_spot()
        {
            // The first reading gives a mean of 2.4, which is still in the dead zone.
            Tilt("12 0 0", 1);

            // At a mean of 4.8 on X alone, both wheels run at 31 and the right wheel is reversed;
            // "False" has a capital F because it is written as bool.ToString.
            Assert.Equal(new[] { UPDATE + "IsPaused;false;bool#StepDurationLeft;31;int#StepDurationRight;31;int#IsDirectionForwardRight;False;bool)" },
                Tilt("12 0 0", 1));
        }
    }

    /// <summary>
    /// Has no socat pair, so no COM2 exists when the controller tries to open it.
    /// </summary>
    public class NoRobotTests
    {
        [Fact]
        public void Without_a_robot_on_the_port_Message_says_why_and_reads_give_the_placeholder()
        {
            DriveController controller = DriveController.Instance();
            try
            {
                Assert.StartsWith("Cannot connect to robot", controller.Message);
                // With no robot, ReadSystemStatus gives these fixed items.
                Assert.Equal(new[] { "Test aaa", "Test BBB" }, controller.ReadSystemStatus());
            }
            finally
            {
                // Placed in finally so the controller is closed even when an assertion fails.
                controller.Close();
            }
        }
    }

    public class DeviceReaderTests
    {
        [Fact]
        public void Without_a_tilt_sensor_the_reader_throws()
        {
            // With the variable cleared, the constructor throws; ThrowsAny accepts any exception
            // type.
            Environment.SetEnvironmentVariable("TILT_SENSOR_FILE", null);

            Assert.ThrowsAny<Exception>(() => new DeviceReader(Filter.FilterType.Linear));
        }

        [Fact]
        public void Reading_gives_each_angle_through_its_filter()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "10 -5 2.5");
            Environment.SetEnvironmentVariable("TILT_SENSOR_FILE", file);

            // The Linear filter averages over five readings, so one reading is divided by 5: 10
            // gives 2, -5 gives -1 and 2.5 gives 0.5.
            DeviceReader reader = new DeviceReader(Filter.FilterType.Linear);
            reader.DoReading();

            Assert.Equal(new[] { 2f, -1f, 0.5f }, new[] { reader.XValue, reader.YValue, reader.ZValue });
            File.Delete(file);
        }
    }
}
