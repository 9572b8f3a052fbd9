/*
 * Request payload describing workstations. ApiType names the request, and each PCInfo in InfoList
 * gives the operating system, MAC and IP addresses, CPU, memory, graphics card, disk, a remark and
 * the OA name. ResData pairs a Flag with a Message. Only ReqStaffPC's properties carry DataMember
 * attributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ObraRix.CommonFunction
{
    [CollectionDataContract]
    class ReqStaffPC
    {
        [DataMember]
        public string ApiType { get; set; }

        [DataMember]
        public List<PCInfo> InfoList { get; set; }
    }

    class PCInfo
    {
        public string OpSystem { get; set; }

        public string MacAddress { get; set; }

        public string IPAddress { get; set; }

        public string CPU { get; set; }

        public string InternalStorage { get; set; }

        public string GraphicsCard { get; set; }

        public string HardDisk { get; set; }

        public string Remark { get; set; }

        public string OAName { get; set; }
    }

    class ResData
    {
        public string Flag { get; set; }

        public string Message { get; set; }
    }
}
