/*
 * Device snapshot: owner name, serial number, time zone, brand and model, processor, OS version
 * and platform, memory and storage figures, location and installed apps.
 */
namespace commerce.Services.Messages
{
    using System.Collections.Generic;

    public class HardwareInfo
    {
        public string
        PALMUSERNAME
        { get; set; }
        public string
        PALMSERIALNUMBER
        { get; set; }
        /// <summary>
        /// Stored as a double, so fractional time zone offsets fit; this class does not fix the
        /// unit.
        /// </summary>
        public double
        PALMTIMEZONE
        { get; set; }
        public bool
        PALMDAYLIGHTAJUST
        { get; set; }
        public string
        PALMDEVICEBRAND
        { get; set; } // brand, model funciona no Android dependendo da versão do S.O.
        public string
        PALMDEVICEMODEL
        { get; set; }
        public string
        PALMPROCMODEL
        { get; set; }
        public string
        PALMVERSION
        { get; set; }
        /// <summary>
        /// Heap, internal storage and SD card each come as a pair of longs, free and size; both
        /// read 0 when unset.
        /// </summary>
        public long
        PALMMEMHEAPFREE
        { get; set; }
        public long
        PALMMEMHEAPSIZE
        { get; set; }
        public long
        PALMMEMSTORAGEFREE
        { get; set; }
        public long
        PALMMEMSTORAGESIZE
        { get; set; }
        public long
        PALMMEMSDCARDFREE
        { get; set; }
        public long
        PALMMEMSDCARDSIZE
        { get; set; }
        public string
        PALMPLATFORM
        { get; set; }
        /// <summary>
        /// Position and the app list are reference types, so they default to null, not to an empty
        /// value.
        /// </summary>
        public Position
        PALMPOSITION
        { get; set; }
        public List<AppInfo>
        INSTALLEDAPPS
        { get; set; }
    }
}
