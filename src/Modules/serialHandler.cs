/*
 * Wraps a SerialPort to send raw bytes and to gather incoming bytes into frames for a registered
 * byte-array callback. OpenPort sets 8 data bits, no parity and one stop bit with the given name
 * and speed, and empties the accumulation list. The DataReceived handler runs on the port's event
 * thread and appends each chunk to receiveBufferList. From the chunk's leading bytes it decides
 * whether the collected bytes form a frame, and if so it hands a copy to the callback and clears
 * the list. DecodeBcdTime is a standalone helper that turns a BCD timestamp array into text.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace DAQ.Modules
{
    class serialHandler
    {
        private SerialPort _serialPort;
        /// <summary>
        /// Set by RegisterDataReceivedCallback and called from the DataReceived thread with a new
        /// array copied from receiveBufferList, so the receiver may keep it after the list is
        /// cleared.
        /// </summary>
        private Action<byte[]> _dataReceivedCallback;
        private string data;
        private bool headerDetected = false;
        private static int _bufferIndex = 0;
        private static byte[] receiveBuffer = new byte[20000+2];
        private static int bytesRead = 0;

        /// <summary>
        /// Holds bytes across DataReceived events until a frame is passed on. It is emptied after
        /// each callback, on open and discard, and also when its count passes 2400005.
        /// </summary>
        private List<byte> receiveBufferList = new List<byte>();
        
        public serialHandler()
        {
            _serialPort = new SerialPort();
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(_serialPort_DataReceived);
        }
        public void WriteData(byte[] data)
        {
            
            if (_serialPort.IsOpen)
                _serialPort.Write(data, 0, data.Length);
        }

        public void OpenPort(string portName, int baudRate)
        {
            // Closing first lets the same instance switch port or speed, since SerialPort does not
            // allow PortName to change while open.
            if (_serialPort.IsOpen) _serialPort.Close();

            _serialPort.PortName = portName;
            _serialPort.BaudRate = baudRate;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            // A threshold of 1 raises DataReceived as soon as any byte arrives, so a frame usually
            // comes in several chunks that the handler must join.
            _serialPort.ReceivedBytesThreshold = 1;
            _serialPort.ReadBufferSize = 25000;
            _serialPort.ReadTimeout = 208000;
            // Clearing drops a partial frame from an earlier connection, and reserving capacity up
            // front lets the list grow to the 2400005-byte frame without repeated reallocation.
            this.receiveBufferList.Clear();
            this.receiveBufferList.Capacity = 3000000;
            // If Open throws, for example because the port is busy or missing, the exception is
            // caught and the method returns normally, so callers must ask isConnected whether it
            // worked.
            try
            {
                _serialPort.Open();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only one callback is kept and a second registration replaces the first. It must be set
        /// before any data arrives, because the receive handler invokes it without a null check.
        /// </summary>
        public void RegisterDataReceivedCallback(Action<byte[]> callback)
        {
            _dataReceivedCallback = callback;
        }
        public static string[] GetAvailablePorts()
        {
            return SerialPort.GetPortNames();
        }

        public void ClosePort()
        {
            if (_serialPort.IsOpen)
                _serialPort.Close();
        }
        public void DiscardInBuffer()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.DiscardInBuffer();
            }
            receiveBufferList.Clear();
        }
        /// <summary>
        /// Get current port 
        /// </summary>
        public string currentPort()
        {
            if (_serialPort.IsOpen)
            {
                return _serialPort.PortName;
            }
            else
                return "";
        }
        /// <summary>
        /// Reads only indices 3, 4 and 5 (second, minute, hour) and 7, 8 and 9 (day, month,
        /// two-digit year). Bytes 0 to 2 and 6 are ignored, and a short array returns a message
        /// string instead of throwing.
        /// </summary>
        public static string DecodeBcdTime(byte[] bcdTime)
        {
            // Ensure byte array has expected length
            if (bcdTime.Length < 10)
            {
                return "Invalid BCD time array length";
            }

            byte second_ = bcdTime[3];
            byte minute_ = bcdTime[4];
            byte hour_ = bcdTime[5];
            byte day_ = bcdTime[7];
            byte month_ = bcdTime[8];
            byte year_ = bcdTime[9];

            // Each byte holds two decimal digits, high nibble first, so 0x59 gives 5*10 + 9 = 59.
            // Nibbles above 9 are not rejected, so 0x1A gives 1*10 + 10 = 20.
            int year = (year_ >> 4) * 10 + (year_ & 0x0F);
            int month = (month_ >> 4) * 10 + (month_ & 0x0F);
            int day = (day_ >> 4) * 10 + (day_ & 0x0F);
            int hour = (hour_ >> 4) * 10 + (hour_ & 0x0F);
            int minute = (minute_ >> 4) * 10 + (minute_ & 0x0F);
            int second = (second_ >> 4) * 10 + (second_ & 0x0F);

            // With 0x45 0x30 0x13 at indices 3 to 5 and 0x25 0x12 0x23 at 7 to 9, the result is
            // "25/12/23 13:30:45".
            string datetimeString = string.Format("{0:00}/{1:00}/{2:00} ", day, month, year)
                                  + string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
            return datetimeString;
        }
        public bool isConnected()
        {
            return _serialPort.IsOpen;
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            
            // Only bytes already buffered are read. One frame may span many events, and one chunk
            // may hold the end of one frame and the start of the next; this method does not split
            // them.
            int bytesToRead = _serialPort.BytesToRead;
            if (bytesToRead > 0)
            {
                byte[] receiveBuffer = new byte[bytesToRead];
                _serialPort.Read(receiveBuffer, 0, bytesToRead);
                Console.WriteLine("Capacity:" + receiveBufferList.Capacity);
                Console.WriteLine("Have Byte in Buffer:" + bytesToRead + " In Module: " + BitConverter.ToString(receiveBuffer));
                // Each branch looks only at the first bytes of the current chunk, not at the
                // accumulated list. A chunk of fewer than 3 bytes is kept as a continuation.
                if (receiveBuffer[0] == 0xAA && bytesToRead > 2)
                {
                    if (receiveBuffer[1] == 0xC0)
                    {
                        // A 0xC0 chunk is passed on only if its third byte is 0x08. Otherwise it
                        // stays in the list and is joined with the following chunks.
                        if (receiveBuffer[2] == 0x08)
                        {
                            receiveBufferList.AddRange(receiveBuffer);
                            _dataReceivedCallback(receiveBufferList.ToArray());
                            receiveBufferList.Clear();
                        }
                        else
                        {
                            receiveBufferList.AddRange(receiveBuffer);
                        }

                    }
                    else if (receiveBuffer[1] == 0xD1)
                    {
                        // Types 0xD1, 0xC1, 0xD0, 0xD2, 0xD3, 0xE2 and 0xE0 are passed on with
                        // this chunk, and any bytes left in the list from earlier events go out in
                        // front of them.
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if(receiveBuffer[1] == 0xE1)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        // A 0xE1 frame is passed on only when the joined bytes start with 0xAA and
                        // this chunk ends with 0xBB. Later chunks that do not start with 0xAA go
                        // to the else branch, which passes the list on only at exactly 2400005
                        // bytes.
                        if (receiveBufferList.First() == 0xAA && receiveBufferList.Last() == 0xBB)
                        {
                           _dataReceivedCallback(receiveBufferList.ToArray());
                            receiveBufferList.Clear();
                        }

                    }
                    else if (receiveBuffer[1] == 0xC1)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if (receiveBuffer[1] == 0xD0)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if (receiveBuffer[1] == 0xD2)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if (receiveBuffer[1] == 0xD3)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if (receiveBuffer[1] == 0xE2)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else if (receiveBuffer[1] == 0xE0)
                    {
                        receiveBufferList.AddRange(receiveBuffer);
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();

                    }
                    else
                    {
                        // A chunk with an unknown type byte stays in the list and is sent in front
                        // of the next frame that is passed on.
                        receiveBufferList.AddRange(receiveBuffer);
                    }

                }
                else
                {
                    receiveBufferList.AddRange(receiveBuffer);
                    Console.WriteLine("Count:" + receiveBufferList.Count);
                    // A continuation completes only the large frame: exactly 2400005 bytes running
                    // from 0xAA to 0xBB. If the list reaches that count with other end bytes, it
                    // is kept until the check below clears it.
                    if (receiveBufferList.First() == 0xAA && receiveBufferList.Last() == 0xBB && receiveBufferList.Count == 2400005)
                    {
                        _dataReceivedCallback(receiveBufferList.ToArray());
                        receiveBufferList.Clear();
                    }
                }
                // This cap stops an unmatched stream from growing without bound. Past 2400005
                // bytes the whole list is dropped, including any frame start it holds.
                if (receiveBufferList.Count > 2400005)
                {
                    receiveBufferList.Clear();
                }
            }

      

        }
    }
}
