/*
 * Wraps SerialPort with fixed settings for exchanging single bytes and CR-terminated strings with
 * the tester, plus an echo check that writes a byte, polls for it to come back and colours a
 * button by the result. The 200 ms read and write timeouts turn a silent port into
 * TimeoutException, which writeByte, txCheckEcho and readString each catch in their own way.
 * PortName is not set here and has to be set before open.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace Tester
{
    public class Serial_port : SerialPort
    {
        public Serial_port(int baud)
        {
            ReadBufferSize = 150;
            ReadTimeout = 200;
            RtsEnable = true;
            WriteBufferSize = 30;
            WriteTimeout = 200;
            BaudRate = baud;
            DataBits = 8;
            Parity = Parity.None;
        }

        public void open()
        {
            this.Open();
        }

        public byte readByte()
        {
            // ReadByte takes the raw byte, which no encoding changes.
            return (byte)this.ReadByte();
        }

        public int readBytes(byte[] buffer, int offset, int count)
        {
            return this.Read(buffer, offset, count);
        }

        public void writeByte(byte b)
        {
            try
            {
                byte[] buffer = new byte[] { b };
                this.Write(buffer, 0, 1);
            }
            catch (TimeoutException)
            {
                MessageBox.Show(string.Format("{0} has timed out, please select another port", this.PortName));
            }
        }

        public void writeBytes(byte[] buffer, int offset, int count)
        {
            this.Write(buffer, offset, count);
        }

        /// <summary>
        /// Returns false when the echo matched and true on a wrong byte, no reply or timeout. Each
        /// empty poll sleeps 100 ms, so retry 5 waits about half a second; a wrong byte turns the
        /// button red but uses up a retry without sleeping.
        /// </summary>
        public bool txCheckEcho(System.Windows.Forms.Button buttonColor, byte b, int retry)
        {
            try
            {
                // Old input is dropped first so only a reply to this byte can match.
                this.DiscardInBuffer();
                this.writeByte(b);

                for (int i = 0; i < retry; i++)
                {
                    if (this.BytesToRead > 0)
                    {
                        byte bb = this.readByte();
                        if (bb == b)
                        {
                            buttonColor.BackColor = Color.LightGreen;
                            return false;
                        }
                        else
                            buttonColor.BackColor = Color.Red;
                    }
                    else
                        Thread.Sleep(100);
                }
                buttonColor.BackColor = Color.Red;
                return true;
            }
            catch (TimeoutException)
            {
                MessageBox.Show(string.Format("{0}, please select another port", this.PortName));
                return true;
            }  
        }
        public void close()
        {
            this.Close();
        }
        public string readString()
        {
            string s;
            try
            {
                // ReadTo consumes the CR without returning it; a timeout or any other failure
                // gives null instead of throwing.
                s = this.ReadTo("\r");
            }
            catch
            {
                return null;
            }
            char[] chars = { '0', 's', 'x' };
            // TrimStart removes any leading run of '0', 's' and 'x' in any order, so "0x1A" gives
            // "1A" and "000" gives an empty string.
            s= s.TrimStart(chars);
            return s;
        }
    }
}
