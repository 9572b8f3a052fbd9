/*
 * Gathers descriptive facts about the local machine: operating system, network adapters,
 * processor, memory, graphics and disks. Most methods query WMI classes named by the ToString of
 * ComputerInfoTypeEnum members and read properties named by ComputerInfoPropertyEnum members. Each
 * method returns a display string, joining several devices with commas. Except for GetPCName and
 * GetDiskInfo, each method catches every error and returns a fixed fallback string. ToGB is the
 * shared helper that scales byte counts to a rounded size with a unit suffix.
 */
using Microsoft.VisualBasic.Devices;
using System;
using System.Linq;
using System.Text;
using System.Management;

namespace ObraRix.CommonFunction
{
    class GetComputerInfo
    {
        /// <summary>
        /// 获取OS版本
        /// </summary>
        /// <returns></returns>
        public string GetOSVersion()
        {
            try
            {
                ComputerInfo cinfo = new ComputerInfo();
                string strsys = cinfo.OSFullName;
                
                // The bitness describes the operating system, not the current process, so a 32-bit
                // process on 64-bit Windows still reports 64bit.
                if (System.Environment.Is64BitOperatingSystem)
                { strsys += " 64bit"; }
                else
                { strsys += " 32bit"; }

                return strsys;
            }
            catch
            {
                return "未知";
            }

        }
        /// <summary>
        /// 获取MAC地址
        /// </summary>
        public string GetMacAddress()
        {
            try
            {
                // Returns the MAC address of the first IP-enabled adapter in WMI enumeration
                // order, or an empty string if no adapter is IP-enabled.
                string mac = "";

                ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_NetworkAdapterConfiguration.ToString());
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        mac = mo[ComputerInfoPropertyEnum.MacAddress.ToString()].ToString();
                        break;
                    }
                }
                return mac;
            }
            catch
            {
                return "未知";
            }

        }

        /// <summary>
        /// 获取客户端IP地址
        /// </summary>
        public string GetIPAddress()
        {
            try
            {
                StringBuilder sReturn = new StringBuilder();
                ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_NetworkAdapterConfiguration.ToString());
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        Array ar = (Array)(mo[ComputerInfoPropertyEnum.IpAddress.ToString()]);
                        // Only the first address of each IP-enabled adapter is kept, so two
                        // adapters give "a,b" once the trailing comma is trimmed.
                        sReturn.Append(ar.GetValue(0).ToString() + ",");
                    }
                }
                return sReturn.ToString().TrimEnd(new char[] { ',' });
            }
            catch
            {
                return "未知";
            }

        }

        /// <summary>
        /// 获取电脑名
        /// </summary>
        /// <returns></returns>
        public string GetPCName()
        {
            return Environment.MachineName;
        }
        /// <summary>
        /// 获取CPU名称
        /// </summary>
        public string GetCPUInfo()
        {
            try
            {
                StringBuilder sReturn = new StringBuilder();
                ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_Processor.ToString());
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    sReturn.Append(mo[ComputerInfoPropertyEnum.Name.ToString()].ToString() + ",");
                }

                return sReturn.ToString().TrimEnd(new char[] { ',' });
            }
            catch
            {
                return "未知";
            }
        }

        /// <summary>
        /// 获取物理内存
        /// </summary>
        public string GetPhysicalMemoryInfo()
        {
            try
            {
                StringBuilder sReturn = new StringBuilder();
                ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_PhysicalMemory.ToString());
                ManagementObjectCollection moc = mc.GetInstances();
                // Capacities are summed in bytes across all memory modules and then scaled with
                // base 1024: two 8 GiB modules give 17179869184 bytes, shown as "16GB".
                long capacity = 0;
                foreach (ManagementObject mo in moc)
                {
                    capacity += long.Parse(mo[ComputerInfoPropertyEnum.Capacity.ToString()].ToString());
                }
                return ToGB(capacity, 1024);
            }
            catch
            {
                return "未知";
            }
        }

        /// <summary>
        /// Divides by mod until the value drops below it, counting the steps to pick the unit, then
        /// applies Math.Round, which rounds halves to even. With mod 1024, 1536 becomes 1.5 and
        /// then "2KB", and 2560 becomes 2.5 and then "2KB".
        /// </summary>
        private string ToGB(double size, double mod)
        {
            string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "PB" };
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size) + units[i];
        }

        /// <summary>
        /// 获取显卡型号
        /// </summary>
        public string GetGPUinfo()
        {
            try
            {
                StringBuilder sReturn = new StringBuilder();
                ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_VideoController.ToString());
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    sReturn.Append(mo[ComputerInfoPropertyEnum.Name.ToString()].ToString() + ",");
                }
                return sReturn.ToString().TrimEnd(new char[] { ',' });
            }
            catch
            {
                return "未知";
            }
        }


        /// <summary>
        /// 获取硬盘信息
        /// </summary>
        public string GetDiskInfo()
        {
            // Unlike the other queries, creating the WMI class and enumerating it happen outside
            // any try, so failures there reach the caller.
            StringBuilder sReturn = new StringBuilder();
            ManagementClass mc = new ManagementClass(ComputerInfoTypeEnum.Win32_LogicalDisk.ToString());
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // Disk sizes use base 1000: drive C: with 512110190592 bytes appends
                    // "C:512GB,".
                    long singleSize = Convert.ToInt64(mo[ComputerInfoPropertyEnum.Size.ToString()].ToString());
                    sReturn.Append(string.Format("{0}{1},", mo[ComputerInfoPropertyEnum.Name.ToString()], ToGB(singleSize, 1000)));
                }
                catch (Exception)
                {
                    // A drive whose Size cannot be read ends the whole scan, returning only the
                    // drives listed before it.
                    return sReturn.ToString().TrimEnd(new char[] { ',' });
                }
            }
            return sReturn.ToString().TrimEnd(new char[] { ',' });
        }

    }
}
