/*
 * Starts the robot's firmware, NetduinoMain.Main, once for all the tests in the "robot"
 * collection, on a socat pair whose COM1 end the firmware opens. The tests play the control
 * center: they send enveloped commands and, for commands that reply, read the answer. The firmware
 * runs in the same process, so a test checks what it did through the Output log, SystemStatus and
 * SystemConfig. Each test must put back the config it changes and clears the status it reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.SPOT;
using NetduinoHappyHour;
using NetduinoHappyHour.Hardware;
using NetduinoHappyHour.Util;
using NetduinoRobot.Common;
using SecretLabs.NETMF.Hardware.Netduino;
using Xunit;

namespace NetduinoRobot.Tests
{
    /// <summary>
    /// The firmware started by NetduinoMain, with the control center's end of its serial link.
    /// </summary>
    public sealed class RobotFixture : IDisposable
    {
        private readonly SocatPair _link;
        private readonly CommandReadWrite _controlCenter;

        public int StartMark { get; private set; }

        public RobotFixture()
        {
            // The mark is taken before the firmware starts, so the start-up blink can still be
            // found whichever test runs first.
            StartMark = Output.Mark();
            _link = new SocatPair(Directory.CreateTempSubdirectory().FullName, "COM1", "PC");
            // Set before the thread starts, so the firmware opens the pair's EndA.
            SystemConfig.Instance().ComPortName = _link.EndA;
            Thread robot = new Thread(NetduinoMain.Main);
            robot.IsBackground = true;
            robot.Start();
            _controlCenter = new CommandReadWrite(new SerialPortWrapper(_link.EndB, 9600));
        }

        public void Send(string command)
        {
            _controlCenter.WriteXmlCommand(command);
        }

        public string Ask(string command)
        {
            Send(command);
            // The read runs on a task, so a missing reply fails after 20 seconds instead of
            // blocking.
            Task<string> reply = Task.Run(() => _controlCenter.ReadXmlCommand());
            Assert.True(reply.Wait(20000), "no reply to " + command);
            return reply.Result;
        }

        public void Dispose()
        {
            _link.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one RobotFixture for the whole collection and disposes it after the
    /// collection's last test.
    /// </summary>
    [CollectionDefinition("robot")]
    public class RobotCollection : ICollectionFixture<RobotFixture>
    {
    }

    [Collection("robot")]
    public class InteractiveTests
    {
        private readonly RobotFixture _robot;

        public InteractiveTests(RobotFixture robot)
        {
            _robot = robot;
        }

        internal static int[] Pulses(string output, string pin)
        {
            // Returns every pulse count logged for the pin, in the order they were written.
            return Regex.Matches(output, "OutputPort " + pin + ": (\\d+) pulses")
                .Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        [Fact]
        public void Start_blinks_runs_Interactive_and_reports_an_exception_in_the_status_and_on_the_display()
        {
            Assert.Contains("OutputPort ONBOARD_LED: 5 pulses", Output.WaitFor(_robot.StartMark, "ONBOARD_LED: 5 pulses"));
            SystemStatus.Instance().Clear();
            int mark = Output.Mark();

            // The arguments are not numbers, so parsing fails. The display shows the first 14
            // characters of its text followed by "..", and the status keeps the exception.
            _robot.Send("DriveCommand(a,b,c)");

            Assert.Contains("LCD |Check SystemSt..|", Output.WaitFor(mark, "Check SystemSt"));
            Assert.Contains("FormatException", _robot.Ask("NetduinoHappyHour.Util.ReadSystemStatus"));
        }

        [Fact]
        public void DisplayMessage_shows_two_lines()
        {
            int mark = Output.Mark();

            _robot.Send("DisplayMessage(Hello,World)");

            string output = Output.WaitFor(mark, "LCD |World           |");
            Assert.Contains("LCD |Hello           |\nLCD |World           |", output);
        }

        [Fact]
        public void DriveCommand_runs_both_wheels_to_their_step_count()
        {
            int mark = Output.Mark();

            _robot.Send("DriveCommand(100,-50,2)");

            string output = Output.WaitFor(mark, "OutputPort D13");
            // The minus sign sets the right wheel's direction, not its count, so D13 shows 50
            // pulses.
            Assert.Equal(new[] { 100 }, Pulses(output, "D11"));
            Assert.Equal(new[] { 50 }, Pulses(output, "D13"));
        }

        [Fact]
        public void DriveCommandDualAsync_is_paused_changed_and_stopped_by_UpdateRunningCommand()
        {
            int mark = Output.Mark();

            _robot.Send("NetduinoHappyHour.Hardware.DriveCommandDualAsync(1000)");
            // The command starts paused, with the left duration half the right one, so once it
            // runs the left wheel steps about twice as often.
            _robot.Send("NetduinoHappyHour.Util.UpdateRunningCommand(IsPaused;true;bool#StepDurationLeft;2;int#StepDurationRight;4;int)");
            Thread.Sleep(1500);
            _robot.Send("NetduinoHappyHour.Util.UpdateRunningCommand(IsPaused;false;bool)");
            Thread.Sleep(300);
            _robot.Send("NetduinoHappyHour.Util.UpdateRunningCommand(IsValid;false;bool)");

            // Each wheel logs its pulse count once, when the command stops, so two entries mean
            // the command is finished.
            Assert.True(Output.Wait(() => Pulses(Output.Since(mark), "D11").Length + Pulses(Output.Since(mark), "D13").Length == 2));
            int left = Pulses(Output.Since(mark), "D11").Single();
            int right = Pulses(Output.Since(mark), "D13").Single();
            // The wide ranges allow for thread timing, but the right wheel, with the longer
            // duration, must make fewer steps.
            Assert.InRange(left, 10, 250);
            Assert.InRange(right, 5, left - 1);
        }

        [Fact]
        public void Reply_commands_answer_over_the_link()
        {
            string commands = _robot.Ask("NetduinoHappyHour.Util.ExecutableCommands()");
            // The list is joined with '#', and each entry carries its parameter list when the
            // command has one.
            Assert.Contains("#DriveCommand(int stepsL, int stepsR, int stepDuration)#", commands);
            Assert.Contains("#CheckBattery#", commands);

            Assert.Contains("#DelayStepper=" + SystemConfig.Instance().DelayStepper + "#", _robot.Ask("NetduinoHappyHour.Util.ReadSystemConfig"));

            SystemStatus.Instance().Clear();
            SystemStatus.Instance().AddMessage("wheel blocked");
            // Each status message ends with a line break.
            Assert.Equal("wheel blocked\n", _robot.Ask("NetduinoHappyHour.Util.ReadSystemStatus"));
        }

        [Fact]
        public void ClearSystemStatus_empties_the_status()
        {
            SystemStatus.Instance().AddMessage("wheel blocked");

            _robot.Send("NetduinoHappyHour.Util.ClearSystemStatus");

            // A cleared status reads "nothing special".
            Assert.True(Output.Wait(() => SystemStatus.Instance().GetMessage() == "nothing special"));
        }

        [Fact]
        public void UpdateSystemConfig_changes_the_config()
        {
            _robot.Send("UpdateSystemConfig(DelayStepper,20)");

            Assert.True(Output.Wait(() => SystemConfig.Instance().DelayStepper == 20));
            // Puts back 10, the value the other tests expect.
            SystemConfig.Instance().DelayStepper = 10;
        }

        [Fact]
        public void Unknown_command_does_nothing_and_the_next_one_still_runs()
        {
            SystemStatus.Instance().Clear();

            _robot.Send("NoSuchThing");

            // A reply to the next command shows the firmware kept reading after the unknown one.
            Assert.Equal("nothing special", _robot.Ask("NetduinoHappyHour.Util.ReadSystemStatus"));
        }

        [Fact]
        public void Impatience_makes_its_six_moves()
        {
            // The shortest stepper delay makes the six moves finish quickly.
            SystemConfig.Instance().DelayStepper = 1;
            int mark = Output.Mark();

            _robot.Send("Impatience");

            Assert.True(Output.Wait(() => Pulses(Output.Since(mark), "D13").Length == 6));
            Assert.Equal(new[] { 37, 37, 200, 200, 37, 37 }, Pulses(Output.Since(mark), "D11"));
            // Put back to 10 for the tests that follow.
            SystemConfig.Instance().DelayStepper = 10;
        }

        [Fact]
        public void A_failing_command_run_in_the_background_leaves_its_exception_in_the_status()
        {
            SystemStatus.Instance().Clear();

            _robot.Send("TestToMeasure");

            // The status line has the form "class;message" for an exception thrown outside the
            // command loop.
            Assert.True(Output.Wait(() => SystemStatus.Instance().GetMessage()
                .Contains("NetduinoHappyHour.Behaviour.TestToMeasure;Hallo test exception!")));
        }

        [Fact]
        public void CheckBattery_shows_the_voltage_of_the_battery_pin()
        {
            // 512 steps times 2 × 3.3 / 1023 volts per step gives about 3.303, which prints as
            // 3.30.
            Board.SetLevel(Pins.GPIO_PIN_A2, 512);
            int mark = Output.Mark();

            _robot.Send("CheckBattery");

            Assert.Contains("LCD |3.30 V          |", Output.WaitFor(mark, "LCD |3.30 V"));
        }
    }
}
