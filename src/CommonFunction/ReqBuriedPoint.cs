/*
 * Request payload of usage records. ApiType names the request, and each BPInfo in InfoList
 * describes one event: workstation identity (MAC, IP, computer name), host application name and
 * version, the command run, the plugin version, the OA name and a remark.
 */
using System.Collections.Generic;

namespace ObraRix.CommonFunction
{
    class ReqBuriedPoint
    {
        public string ApiType { get; set; }

        public List<BPInfo> InfoList { get; set; }
    }

    class BPInfo
    {
        public string MacAddress { get; set; }

        public string IPAddress { get; set; }

        public string HostName { get; set; }

        public string HostVersion { get; set; }

        public string Command { get; set; }

        public string PluginVersion { get; set; }

        public string ComputerName { get; set; }

        public string Remark { get; set; }

        public string OAName { get; set; }
    }
}
