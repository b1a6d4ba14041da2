/*
 * Talks to a device over a serial port with small request frames and collects fixed 20002-byte
 * replies, each passed to a string callback as uppercase hex. Each request is laid out as header
 * 0xAA, a command byte, an optional argument, a 16-bit byte-sum checksum (high byte first) and
 * footer 0x55. Incoming bytes are assembled in static fields shared by every instance. OpenPort
 * and DiscardInBuffer reset the fill count so the next frame starts at a header. Private helpers
 * validate and unpack event responses and hex-format event data and counts through the same
 * callback.
 */
using System;
using System.IO.Ports;

namespace DAQ.Modules
{
    public class serialModule
    {
        private const byte Header = 0xAA;
        private const byte EventCountRequestIndicator = 0xCC;
        private const byte EventDataIndicator = 0xCA;
        /// <summary>
        /// Shares the value 0xCA with EventDataIndicator, and BuildEventDataRequest uses this one
        /// as its command byte.
        /// </summary>
        private const byte DataRequestIndicator = 0xCA;
        private const byte Footer = 0x55;

        private SerialPort _serialPort;
        private Action<string> _dataReceivedCallback;
        private string data;
        private bool headerDetected = false;
        public serialModule()
        {
            _serialPort = new SerialPort();
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            this.data = "";
        }

        /// <summary>
        /// Unlike WriteData, this writes without checking IsOpen, so SerialPort throws
        /// InvalidOperationException if the port is not open.
        /// </summary>
        public void RequestEventData(byte eventNumber)
        {
            byte[] eventRequest = BuildEventDataRequest(eventNumber);
            _serialPort.Write(eventRequest, 0, eventRequest.Length);
        }

        public void RequestEventCount()
        {
            byte[] eventCountRequest = BuildEventCountRequest();
            _serialPort.Write(eventCountRequest, 0, eventCountRequest.Length);
        }
        private byte[] BuildEventDataRequest(byte eventNumber)
        {
            byte[] request = new byte[6];
            request[0] = Header;
            request[1] = DataRequestIndicator;
            request[2] = eventNumber;

            // Calculate checksum
            ushort checksum = CalculateChecksum(request, 3);
            // The checksum covers the first three bytes and is stored high byte first. For event
            // 5, 0xAA + 0xCA + 0x05 = 377 = 0x0179, which gives AA CA 05 01 79 55.
            request[3] = (byte)((checksum >> 8) & 0xFF);
            request[4] = (byte)(checksum & 0xFF);

            request[5] = Footer;

            return request;
        }
        private byte[] BuildEventCountRequest()
        {
            byte[] request = new byte[5];
            request[0] = Header;
            request[1] = EventCountRequestIndicator;
            // Only the header and command byte are summed: 0xAA + 0xCC = 374 = 0x0176, so this
            // request is always AA CC 01 76 55.
            ushort checksum = CalculateChecksum( request, 2 );
            request[2] = (byte)((checksum >> 8) & 0xFF);
            request[3] = (byte)(checksum & 0xFF);

            request[4] = Footer;
            return request;
        }

        private bool IsValidEventDataResponse(byte[] data)
        {
            // Check if the data length is at least 6 bytes (1 for Header, 1 for length, 1 for data, 2 for checksum, and 1 for Footer)
            if (data.Length < 6 || data[0] != Header || data[data.Length - 1] != Footer)
            {
                // Rejects anything shorter than six bytes or not framed by 0xAA and 0x55 before
                // reading the two checksum bytes that sit just before the footer.
                return false;
            }

            // Calculate the checksum
            ushort calculatedChecksum = CalculateChecksum(data, data.Length - 3);

            // Verify the checksum
            return data[data.Length - 3] == (byte)((calculatedChecksum >> 8) & 0xFF) && data[data.Length - 2] == (byte)(calculatedChecksum & 0xFF);
        }


        /// <summary>
        /// Requires exactly five bytes. The checksum is the sum of the first two bytes, compared
        /// with bytes 2 and 3, high byte first.
        /// </summary>
        private bool IsValidEventCountResponse(byte[] data)
        {
            // Check if the data length is exactly 5 bytes and the first byte is the Header and the last byte is the Footer
            if (data.Length != 5 || data[0] != Header || data[data.Length - 1] != Footer)
            {
                return false;
            }

            // Calculate the checksum
            ushort calculatedChecksum = CalculateChecksum(data, data.Length - 3);

            // Verify the checksum
            return data[data.Length - 3] == (byte)((calculatedChecksum >> 8) & 0xFF) && data[data.Length - 2] == (byte)(calculatedChecksum & 0xFF);
        }
        private byte[] ExtractEventDataFromResponse(byte[] data)
        {
            // The third byte is taken as the payload length and the payload starts at index 3. A
            // length larger than the array can supply makes Array.Copy throw ArgumentException.
            int dataLength = data[2];
            byte[] eventData = new byte[dataLength];
            Array.Copy(data, 3, eventData, 0, dataLength);
            return eventData;
        }

        private byte ExtractEventCountFromResponse(byte[] data)
        {
            return data[2];
        }

        private void ProcessReceivedEventCount(byte eventCount)
        {
            Console.WriteLine("Received event count: " + eventCount);
            recEventCounts(eventCount);
        }

        private void ProcessReceivedEventData(byte[] data)
        {
            Console.WriteLine("Received event data: " + BitConverter.ToString(data));
            recEventData(data);
        }

        /// <summary>
        /// Adds the first length bytes as unsigned values. The ushort wraps past 65535, so the
        /// result is the sum modulo 65536.
        /// </summary>
        private ushort CalculateChecksum(byte[] data, int length)
        {
            ushort checksum = 0;

            for (int i = 0; i < length; i++)
            {
                checksum += data[i];
            }

            return checksum;
        }
        /// <summary>
        /// BitConverter produces text like "0A-FF", and removing the dashes yields "0AFF", the same
        /// form the frame handler sends.
        /// </summary>
        private void recEventData(byte[] eventData)
        {
            // Convert the received bytes to a hex string
            string receivedDataString = BitConverter.ToString(eventData, 0, eventData.Length).Replace("-", "");
            Console.WriteLine("Received data: " + receivedDataString);

            
            _dataReceivedCallback?.Invoke(receivedDataString);
        }

        /// <summary>
        /// A count of 10 reaches the callback as "0A". It uses the same callback as frame data, so
        /// both arrive as hex strings.
        /// </summary>
        private void recEventCounts(byte eventCount)
        {
            // Convert the received bytes to a hex string
            string receivedDataString = eventCount.ToString("X2");
            Console.WriteLine("Received data: " + receivedDataString);
            
            _dataReceivedCallback?.Invoke(receivedDataString);
        }
        public void OpenPort(string portName, int baudRate)
        {
            if (_serialPort.IsOpen) _serialPort.Close();

            _serialPort.PortName = portName;
            _serialPort.BaudRate = baudRate;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReceivedBytesThreshold = 1;
            _serialPort.ReadBufferSize = 25000;
            // Resetting the fill count makes the first 0xAA after opening start a new frame
            // instead of continuing a frame left from before.
            bytesRead = 0;
            try
            {
                _serialPort.Open();
            }
            catch (Exception ex)
            {
            }
        }

        public string[] GetAvailablePorts()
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
            if(_serialPort.IsOpen)
            {
                _serialPort.DiscardInBuffer();
            }
            // The fill count is reset even when the port is closed, so the stored bytes of a
            // partial frame are overwritten by the next frame.
            bytesRead = 0;
        }
        /// <summary>
        /// Get current port 
        /// </summary>
        public string currentPort()
        {
            if (_serialPort.IsOpen)
            {
             return  _serialPort.PortName;
            }
            else
                return "";
        }
        public bool isConnected()
        {
            return _serialPort.IsOpen;
        }
        /// <summary>
        /// Sends text encoded with the port's Encoding, which is ASCII by default, and does nothing
        /// when the port is closed.
        /// </summary>
        public void WriteData(string data)
        {
            if (_serialPort.IsOpen)
                _serialPort.Write(data);
        }

        public void RegisterDataReceivedCallback(Action<string> callback)
        {
            _dataReceivedCallback = callback;
        }
        /// <summary>
        /// These fields are static, so every serialModule shares one frame buffer and one fill
        /// count. bytesRead is the number of bytes already stored, from 0 to 20002.
        /// </summary>
        private static int _bufferIndex = 0;
        private static byte[] receiveBuffer = new byte[20000 + 2];
        private static int bytesRead = 0;
        /// <summary>
        /// Frames are fixed at 20002 bytes and start with 0xAA. Bytes are copied until the buffer is
        /// full, and then the buffer is passed on whole. Any extra bytes in the same read start the
        /// next frame.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Only bytes already buffered are read, and Read's return value, not the requested
            // count, bounds the loop below.
            int bytesToRead = _serialPort.BytesToRead;
            byte[] receive = new byte[bytesToRead];
            int received = _serialPort.Read(receive, 0, bytesToRead);
            int offset = 0;
            while (offset < received)
            {
                // A frame starts only at the header, so bytes before it are skipped.
                if (bytesRead == 0 && receive[offset] != Header)
                {
                    offset++;
                    continue;
                }
                // Copy the received data into the receive buffer
                int count = Math.Min(received - offset, receiveBuffer.Length - bytesRead);
                // count is capped by the space left in the frame. A read of 30000 bytes starting
                // at 0xAA fills 20002 bytes, passes them on, and leaves 9998 to be scanned for the
                // next header.
                Array.Copy(receive, offset, receiveBuffer, bytesRead, count);
                bytesRead += count;
                offset += count;

                // Check if we have received the complete data and process it
                if (bytesRead >= receiveBuffer.Length)
                {
                    // The frame goes out as a 40004-character hex string, two characters per byte.
                    if (receiveBuffer[0] == Header)
                    {
                        // Convert the received bytes to a hex string
                        string receivedDataString = BitConverter.ToString(receiveBuffer, 0, receiveBuffer.Length).Replace("-", "");
                        Console.WriteLine("Received data: " + receivedDataString);

                        _dataReceivedCallback?.Invoke(receivedDataString);
                    }
                    // The fill count is reset after every full frame, whatever its first byte, so
                    // the next pass of the loop again skips ahead to a header.
                    bytesRead = 0;
                }
            }
        }
    }

   
}
