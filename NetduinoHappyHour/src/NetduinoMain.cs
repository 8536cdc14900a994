/*
 * Program entry. After a 3 s wait, it gets the gateway from RobotGatewayFactory and builds an
 * Interactive behaviour. Failures are logged to SystemStatus, shown on the display and signalled
 * with a short blink. It then loops forever: blink, rebuild the behaviour if it is missing, run
 * it, log any exception, and wait 3 s before running it again.
 */
using System;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using SecretLabs.NETMF.Hardware;
using SecretLabs.NETMF.Hardware.Netduino;
using System.Threading;
using NetduinoHappyHour.Hardware;
using NetduinoHappyHour.Util;
using System.IO.Ports;
using MicroLiquidCrystal;

namespace NetduinoHappyHour
{
    internal class NetduinoMain
    {
        public static void Main()
        {
            IRobotGateway gw = null;
            // this is the behaviour to start with.
            IExecutable executable = null;
            Thread.Sleep(3000);

            try
            {
                gw = RobotGatewayFactory.Instance();
                if (SystemConfig.Instance().UseStepperDriving)
                {
                }

                executable = new NetduinoHappyHour.Behaviour.Interactive();
            }
            catch (Exception e)
            {
                {
                    // Logs the exception's string form followed by its message and stack trace.
                    SystemStatus.Instance().AddMessage(e + e.Message + e.StackTrace);
                    new DisplayMessage("Exception", "Check SystemStatus").Execute();
                    if (gw != null)
                    {
                        gw.BlinkShort();
                    }
                }
             }
            while (true)
            {
                try
                {
                    gw.BlinkShort();
                    // A behaviour that failed to start is started again on each pass.
                    if (executable == null)
                    {
                        executable = new NetduinoHappyHour.Behaviour.Interactive();
                    }
                    // The same Interactive object runs again on every pass after it returns or
                    // throws.
                    executable.Execute();
                }
                catch (Exception e)
                {
                    {
                        SystemStatus.Instance().AddMessage(e + e.Message + e.StackTrace);
                        new DisplayMessage("Exception", "Check SystemStatus").Execute();
                        if (gw != null)
                        {
                            gw.BlinkShort();
                        }

                    }
                }
                // delay a little ...
                Thread.Sleep(3000);
            }
        }
    }
}
