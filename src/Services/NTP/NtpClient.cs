namespace commerce.Services.NTP
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Synchronous SNTP query; it blocks the caller for up to the receive timeout.
    /// </summary>
    public class NtpClient
    {
        /// <summary>
		/// Returns the time from an NTP server.
		/// </summary>
		public static DateTime GetNetworkTime()
        {
            // NTP message size - 16 bytes of the digest (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

            // Only the first resolved address is used; an empty list throws.
            var addresses = Dns.GetHostEntry(akangjeogf.igikdgkffbcgga.appcollclgojkjitadbe()).AddressList;

            //The UDP port number assigned to NTP is 123
            var ipEndPoint = new IPEndPoint(addresses[0], 123);
            //NTP uses UDP



            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Connect on UDP only fixes the remote endpoint so Send and Receive need no
                // address.
                socket.Connect(ipEndPoint);

                //Stops code hang if NTP is blocked
                socket.ReceiveTimeout = 3000;

                socket.Send(ntpData);
                // The reply overwrites the request buffer in place; a timeout throws a
                // SocketException to the caller.
                socket.Receive(ntpData);
                socket.Close();
            }

            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            //Get the seconds part
            ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);

            //Get the seconds fraction
            ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

            //Convert From big-endian to little-endian
            intPart = SwapEndianness(intPart);
            // NTP fields are big-endian, and this swap assumes a little-endian host.
            fractPart = SwapEndianness(fractPart);

            // The fraction is in units of 1/2^32 s; for example, 0x80000000 gives 500 ms.
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

            //**UTC** time
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((double)milliseconds);

            return networkDateTime;
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits; higher bits are ignored.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
