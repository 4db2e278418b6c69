/*
 * Takes one snapshot of device info from Device.GetInfo() at construction and serves filtered
 * views of it, so devices added or removed later appear only in a new DeviceManager. Each type
 * getter filters that snapshot by eType and returns an empty array when none match.
 */
using System.Collections.Generic;

namespace mivaVel.Input.RawInput
{
    public class DeviceManager
    {
        private DeviceBaseInfo[] mDevices;

        public DeviceManager()
        {
            mDevices = Device.GetInfo();
        }

        public DeviceBaseInfo[] GetMiceBaseInfo()
        {
            return GetDevBaseInfo(DeviceType.eMouse);
        }

        public DeviceBaseInfo[] GetKeyboardsBaseInfo()
        {
            return GetDevBaseInfo(DeviceType.eKeyboard);
        }

        public DeviceBaseInfo[] GetHIDsBaseInfo()
        {
            return GetDevBaseInfo(DeviceType.eHID);
        }

        private DeviceBaseInfo[] GetDevBaseInfo(DeviceType deviceType)
        {
            var devs = new List<DeviceBaseInfo>();

            foreach (var info in mDevices)
                if (info.eType == deviceType)
                    devs.Add(info);

            return devs.ToArray();
        }

        /// <summary>
        /// Returns details in the same order as the given base infos, with one Device.GetInfo call
        /// per entry; an empty input gives an empty array.
        /// </summary>
        public DeviceInfo[] GetDeviceInfo(DeviceBaseInfo[] BaseInfo)
        {
            var infos = new DeviceInfo[BaseInfo.Length];

            var i = 0;
            foreach (var basic in BaseInfo)
            {
                infos[i] = GetDeviceInfo(basic);
                i++;
            }
            return infos;
        }

        public DeviceInfo GetDeviceInfo(DeviceBaseInfo baseInfo)
        {
            return Device.GetInfo(baseInfo);
        }
    }
}
