/*
 * Checks the command envelope and the Filter shared by the control center and the robot. The
 * envelope tests write on one end of a socat pair made in a fresh temp directory and read on the
 * other end. Parallel runs are off for the whole assembly.
 */
using System;
using System.IO;
using NetduinoHappyHour.Hardware;
using NetduinoRobot.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetduinoRobot.Tests
{
    public class CommandReadWriteTests : IDisposable
    {
        private readonly SocatPair _link;
        private readonly SerialPortWrapper _portA;
        private readonly CommandReadWrite _sideA;
        private readonly CommandReadWrite _sideB;

        public CommandReadWriteTests()
        {
            // A fresh directory for each test keeps the link names A and B from clashing between
            // tests.
            _link = new SocatPair(Directory.CreateTempSubdirectory().FullName, "A", "B");
            _portA = new SerialPortWrapper(_link.EndA, 9600);
            _sideA = new CommandReadWrite(_portA);
            _sideB = new CommandReadWrite(new SerialPortWrapper(_link.EndB, 9600));
        }

        public void Dispose()
        {
            _link.Dispose();
        }

        [Fact]
        public void Command_written_on_one_end_is_read_back_whole_on_the_other()
        {
            _sideA.WriteXmlCommand("DisplayMessage(Hello,World)");

            Assert.Equal("DisplayMessage(Hello,World)", _sideB.ReadXmlCommand());

            // The length counts bytes, so a character that takes two bytes is read whole.
            _sideA.WriteXmlCommand("DisplayMessage(Gr\u00fc\u00dfe,Welt)");
            Assert.Equal("DisplayMessage(Gr\u00fc\u00dfe,Welt)", _sideB.ReadXmlCommand());
        }

        [Fact]
        public void Reader_skips_noise_before_the_envelope_and_refuses_a_length_without_room_for_the_close_tag()
        {
            // The reader drops the bytes before the opening tag and returns only the command.
            _portA.Write("noise" + new CommandHelper().CreateEnvelope("AB"));
            Assert.Equal("AB", _sideB.ReadXmlCommand());

            // A length of 20 cannot hold the 15-character header plus the 6-character close tag,
            // which need 21, so the reader refuses it.
            _portA.Write("<cmd len=00020>AB</cm");
            Exception e = Assert.Throws<Exception>(() => _sideB.ReadXmlCommand());
            Assert.StartsWith("Invalid command length", e.Message);
        }
    }

    public class FilterTests
    {
        [Fact]
        public void Linear_gives_the_moving_mean_over_its_whole_length()
        {
            Filter filter = new Filter(Filter.FilterType.Linear);

            // Linear averages over five readings, with the empty slots counting as 0: 10/5 gives
            // 2, and then (10+20)/5 gives 6.
            Assert.Equal(2f, filter.DoFiltering(10));
            Assert.Equal(6f, filter.DoFiltering(20));
        }

        [Fact]
        public void None_passes_the_value_LowPass_throws_and_a_new_length_starts_afresh()
        {
            // The default constructor uses no filtering, so the value comes back unchanged.
            Assert.Equal(7f, new Filter().DoFiltering(7));
            Assert.Throws<NotImplementedException>(() => new Filter(Filter.FilterType.LowPass).DoFiltering(7));

            Filter filter = new Filter(Filter.FilterType.Linear);
            filter.DoFiltering(100);
            filter.FilterLength = 2;
            // Setting the length clears the history: 4/2 gives 2, while keeping the earlier 100
            // would have given 52.
            Assert.Equal(2f, filter.DoFiltering(4));
        }
    }
}
