/*
 * Checks the robot firmware's classes one by one on the host. Board.SetLevel sets the level or
 * reading a pin gives. Output collects what the ports and the display write, and a test takes a
 * mark first and then looks only at the text written after it. Some tests also use the firmware's
 * singletons, SystemConfig and SystemStatus, and each such test puts back what it changed, such as
 * a registered pin or the status text. Explore and WaitForPinOrButton run on tasks with timeouts,
 * so a loop that never ends fails the test instead of blocking the run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using NetduinoHappyHour.Behaviour;
using NetduinoHappyHour.Hardware;
using NetduinoHappyHour.Util;
using SecretLabs.NETMF.Hardware.Netduino;
using Xunit;

namespace NetduinoRobot.Tests
{
    public class DriveRuleTests
    {
        [Fact]
        public void DriveCommand_steps_the_slower_wheel_with_every_duty_th_step_of_the_faster()
        {
            // 6 steps for the left wheel and 2 for the right, which turns backwards because of the
            // minus sign. Every third step moves both wheels, so the right wheel makes exactly its
            // 2.
            DriveCommand command = new DriveCommand(6, -2, 1);
            List<DriveCommand.NextStep> steps = new List<DriveCommand.NextStep>();

            // Keeps taking steps until NextStepAllowed is false; StepsAlreadyRanR counts only the
            // steps that moved the right wheel.
            while (command.NextStepAllowed())
            {
                steps.Add(command.GetStepToExecute());
            }

            DriveCommand.NextStep L = DriveCommand.NextStep.Left, B = DriveCommand.NextStep.Both;
            Assert.Equal(new[] { L, L, B, L, L, B }, steps);
            Assert.Equal(2, command.StepsAlreadyRanR);

            // Five steps against three: the slower wheel still makes just its three.
            command = new DriveCommand(5, 3, 1);
            steps.Clear();
            while (command.NextStepAllowed())
            {
                steps.Add(command.GetStepToExecute());
            }
            Assert.Equal(new[] { L, B, L, B, B }, steps);
            Assert.Equal(3, command.StepsAlreadyRanR);
        }

        [Fact]
        public void DriveCommandSingle_splits_an_odd_step_duration_without_losing_the_remainder()
        {
            Assert.Equal(11, new DriveCommandLeft(10, -11).StepDuration);
        }

        [Fact]
        public void DriveCommandDC_shifts_its_setup_byte_to_the_motor_shield()
        {
            // SystemConfig refuses a pin that is already registered, so D7 is freed before the
            // constructor runs.
            SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D7);
            int mark = Output.Mark();

            new DriveCommandDC(50, 50);

            // 0x21 holds two ones among its eight bits, each clocked on D4, then latched on D12.
            string output = Output.Since(mark);
            Assert.Contains("OutputPort D8: 2 pulses", output);
            Assert.Contains("OutputPort D4: 8 pulses", output);
            Assert.Contains("OutputPort D12: 1 pulses", output);
        }

        [Fact]
        public void StepperSleep_drives_the_sleep_line_low_to_sleep_and_high_to_wake()
        {
            // The pull-up makes the line read high unless it is driven low.
            InputPort sleepLine = new InputPort(Pins.GPIO_PIN_D9, false, Port.ResistorMode.PullUp);

            new StepperSleep(true).Execute();
            Assert.False(sleepLine.Read());
            // The string "False" is parsed into the same wake-up as the bool false.
            new StepperSleep("False").Execute();
            Assert.True(sleepLine.Read());
        }
    }

    public class CommandRuleTests
    {
        [Fact]
        public void UpdateObject_refuses_an_unknown_property_and_a_malformed_item()
        {
            // The command is never started; it only serves as the object that UpdateObject
            // changes.
            DriveCommandDualAsync drive = new DriveCommandDualAsync(5);

            Assert.Throws<InvalidOperationException>(() => new UpdateObject(drive, "NoSuch;1;int").Execute());
            // The item is refused because it has a name and a value but no type.
            Assert.Throws<InvalidOperationException>(() => new UpdateObject(drive, "IsPaused;true").Execute());
        }

        [Fact]
        public void ObjectFactory_picks_the_constructor_by_parameter_count_and_gives_null_for_an_unknown_class()
        {
            ObjectFactory factory = new ObjectFactory();

            // With one argument the command runs endlessly; with three, they are the left steps,
            // the right steps and the step duration, and a negative count reverses its wheel.
            DriveCommandDualAsync endless = (DriveCommandDualAsync)factory.CreateObjectByNameAndParam("DriveCommandDualAsync(5)");
            DriveCommandDualAsync counted = (DriveCommandDualAsync)factory.CreateObjectByNameAndParam("DriveCommandDualAsync(30,-20,5)");

            Assert.True(endless.Left.IsEndlessRunning);
            Assert.Equal(30, counted.Left.StepsToRun);
            Assert.False(counted.Right.IsDirectionForward);
            Assert.Null(factory.CreateObjectByNameAndParam("NoSuchThing(1)"));
        }

        [Fact]
        public void SystemConfig_refuses_a_pin_registered_twice()
        {
            // Placed in try/finally so D2 is freed even when an assertion fails.
            SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D2, "first");
            try
            {
                Exception e = Assert.Throws<InvalidOperationException>(() => SystemConfig.Instance().RegisterPin(Pins.GPIO_PIN_D2, "second"));
                Assert.Contains("in use by first", e.Message);
            }
            finally
            {
                SystemConfig.Instance().DeregisterPin(Pins.GPIO_PIN_D2);
            }
        }

        [Fact]
        public void SystemStatus_drops_the_oldest_text_past_4000_characters()
        {
            SystemStatus.Instance().Clear();
            // 3990 characters plus the line break make a log of 3991.
            SystemStatus.Instance().AddMessage(new string('a', 3990));

            SystemStatus.Instance().AddMessage("newest message");

            string status = SystemStatus.Instance().GetMessage();
            // The new line has 15 characters, which brings the total to 4006, past 4000. The
            // oldest 15 characters are dropped, so the length stays at 3991.
            Assert.Equal(3991 - 15 + 15, status.Length);
            Assert.EndsWith("a\nnewest message\n", status);

            // Each later message drops as much as it adds, line break included.
            for (int i = 0; i < 100; i++)
            {
                SystemStatus.Instance().AddMessage("newest message");
            }
            Assert.Equal(3991, SystemStatus.Instance().GetMessage().Length);

            // A message longer than the log replaces it whole.
            SystemStatus.Instance().AddMessage(new string('b', 5000));
            // A 5001-character line is longer than the log can hold, so it becomes the whole log.
            Assert.Equal(new string('b', 5000) + "\n", SystemStatus.Instance().GetMessage());
            SystemStatus.Instance().Clear();
        }

        [Fact]
        public void DisplayMessage_shortens_a_long_line()
        {
            int mark = Output.Mark();

            new DisplayMessage("abcdefghijklmnopqrstuvwxyz0123456789").Execute();

            // The display has 16 columns. The 36 characters fill the first line with 16 and end
            // the second after 14, followed by "..".
            Assert.Contains("LCD |abcdefghijklmnop|\nLCD |qrstuvwxyz0123..|", Output.Since(mark));
        }
    }

    public class SensorTests
    {
        [Fact]
        public void Sharp2d120x_gives_the_distance_of_the_first_table_entry_below_the_reading_and_minus_one_out_of_range()
        {
            // The sensor class is looked up by its full name and bound to pin A1.
            ISensor sensor = SensorFactory.Instance("NetduinoHappyHour.Hardware.Sharp2d120x", Pins.GPIO_PIN_A1);

            Board.SetLevel(Pins.GPIO_PIN_A1, 350);
            Assert.Equal(10.0, sensor.GetDistance());
            Board.SetLevel(Pins.GPIO_PIN_A1, 800);
            Assert.Equal(4.0, sensor.GetDistance());
            Board.SetLevel(Pins.GPIO_PIN_A1, 175);
            // 175 is below the lowest entry the table covers, so the distance is -1.
            Assert.Equal(-1.0, sensor.GetDistance());
        }

        [Fact]
        public void Explore_drives_on_while_nothing_is_near_evades_at_mid_range_and_stops_before_a_near_one()
        {
            // One forward move shows as a burst of 10 pulses on D11, and Split gives more than two
            // pieces once the burst appears at least twice.
            const string forward = "OutputPort D11: 10 pulses";
            Board.SetLevel(Pins.GPIO_PIN_A0, 0);
            Board.SetLevel(Pins.GPIO_PIN_A1, 0);
            int mark = Output.Mark();
            Task obstacleComesNear = Task.Run(() =>
            {
                Output.Wait(() => Output.Since(mark).Split(forward).Length > 2);
                // 350 gives a distance of 10, which should make the robot turn away with a
                // 56-pulse move; 800 then gives 4, which should stop it.
                Board.SetLevel(Pins.GPIO_PIN_A0, 350);
                Output.WaitFor(mark, "OutputPort D11: 56 pulses");
                Board.SetLevel(Pins.GPIO_PIN_A0, 800);
            });

            Task explore = Task.Run(() => new Explore().Execute());

            Assert.True(explore.Wait(20000));
            string output = Output.Since(mark);
            Assert.True(output.Split(forward).Length > 2, output);
            Assert.Contains("OutputPort D11: 56 pulses", output);
            // L is A0 at 800, giving 4, and R is A1 at 0, giving -1 for out of range.
            Assert.Contains("LCD |L: 4 R: -1      |", output);
        }
    }

    public class GatewayTests
    {
        [Fact]
        public void WaitForPinOrButton_returns_when_the_pin_or_the_button_is_pulled_low()
        {
            IRobotGateway gateway = RobotGatewayFactory.Instance();
            try
            {
                Board.SetLevel(Pins.GPIO_PIN_D3, 0);
                // D3 is already low, so the wait should end at once; the 5-second limit catches a
                // wait that never ends.
                Assert.True(Task.Run(() => gateway.WaitForPinOrButton(Pins.GPIO_PIN_D3)).Wait(5000));
                Board.SetLevel(Pins.GPIO_PIN_D3, 1);
                Board.SetLevel(Pins.ONBOARD_SW1, 0);
                Assert.True(Task.Run(() => gateway.WaitForPinOrButton(Pins.GPIO_PIN_D3)).Wait(5000));
            }
            finally
            {
                // Both lines are put back high for the tests that follow.
                Board.SetLevel(Pins.GPIO_PIN_D3, 1);
                Board.SetLevel(Pins.ONBOARD_SW1, 1);
            }
        }
    }
}
