/*
 * Defines the JSON-bound shapes of remote-access replies. Each reply pairs an integer RequestId
 * with a Data object for a subdomain edit, a positioning-device setting or a face-device setting,
 * and a last record names a person to push to a face device by serial number. The classes hold
 * values and run no logic; Newtonsoft.Json fills and writes them through their public properties.
 * In SubdomainDataInfo the lower-case aliases share private fields with Name, Start and End and
 * are marked JsonIgnore, so each value appears in JSON once, while the map-layout and live-count
 * auto-properties are serialized. PointingDeviceDataInfo adds read-only connection views computed
 * from Ip and Port, and FaceDeviceDataInfo adds a shortcut constructor for Ip and serial number.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace 隧道施工人员安全管理系统_WEB_.Data
{
    #region 远程访问响应信息类--编辑子域-响应
    /// <summary>
    /// 远程访问响应信息类--编辑子域-响应
    /// </summary>
    public class SubdomainData
    {
        /// <summary>
        /// Echoes the id of the request this reply answers; it stays 0 when the JSON has no
        /// RequestId member, because the reader leaves missing members at their defaults.
        /// </summary>
        private int requestId;
        /// <summary>
        /// Stays null when the JSON has no Data member or carries null there, so code reading
        /// Data.Name or similar has to expect null.
        /// </summary>
        private SubdomainDataInfo data;

        /// <summary>
        /// 请求Id
        /// </summary>
        public int RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public SubdomainDataInfo Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    /// <summary>
    /// 远程访问响应信息类--编辑子域-响应--数据
    /// </summary>
    public class SubdomainDataInfo
    {
        /// <summary>
        /// Backing fields; name, start and end are also reached through the JsonIgnore aliases
        /// subdomain, startMileageNumber and endMileageNumber further down. Writing either member
        /// of a pair changes both: after subdomain = "S2", Name also returns "S2".
        /// </summary>
        private int id;
        private string name;
        private string superiorArea;
        /// <summary>
        /// Plain floats with no checks: nothing here requires start to be below end or either to be
        /// non-negative, and unset values read as 0.
        /// </summary>
        private float start;
        private float end;
        /// <summary>
        /// Stored limits only; PersonsCount and CarCount further down are separate auto-properties,
        /// and nothing in this class compares a current count with its limit.
        /// </summary>
        private int maxPersons;
        private int maxCars;
        
        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        
        /// <summary>
        /// 上级区域
        /// </summary>
        public string SuperiorArea
        {
            get
            {
                return superiorArea;
            }
            set
            {
                superiorArea = value;
            }
        }

        /// <summary>
        /// 起点
        /// </summary>
        public float Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }
        /// <summary>
        /// Shares its field with endMileageNumber, so setting End to 250 makes endMileageNumber
        /// read 250, and the reverse. Only End reaches JSON, because the alias is ignored by the
        /// serializer.
        /// </summary>
        public float End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }
        /// <summary>
        /// 最大人员
        /// </summary>
        public int MaxPersons
        {
            get
            {
                return maxPersons;
            }
            set
            {
                maxPersons = value;
            }
        }
        /// <summary>
        /// 最大车辆
        /// </summary>
        public int MaxCars
        {
            get
            {
                return maxCars;
            }
            set
            {
                maxCars = value;
            }
        }

        /// <summary>
        /// 子域名称 (LocationQuery、AreaSubdomainStatistics 的叫法, 即 Name)
        /// </summary>
        [JsonIgnore]
        public string subdomain { get => name; set => name = value; }
        /// <summary>
        /// 起点里程 (即 Start)
        /// </summary>
        [JsonIgnore]
        public float startMileageNumber { get => start; set => start = value; }
        /// <summary>
        /// 终点里程 (即 End)
        /// </summary>
        [JsonIgnore]
        public float endMileageNumber { get => end; set => end = value; }
        /// <summary>
        /// 子域在地图上的宽度
        /// </summary>
        public float width { get; set; }
        /// <summary>
        /// 起点左边差值
        /// </summary>
        public float startMileageX { get; set; }
        /// <summary>
        /// 终点右边差值
        /// </summary>
        public float endMileageX { get; set; }
        /// <summary>
        /// 子域在地图上的点位
        /// </summary>
        public List<MapPoint> mapPoint { get; set; }
        /// <summary>
        /// 当前人员数量
        /// </summary>
        public int PersonsCount { get; set; }
        /// <summary>
        /// 当前车辆数量
        /// </summary>
        public int CarCount { get; set; }
    }
    #endregion
    #region 远程访问响应信息类--远程设置定位设备-响应
    /// <summary>
    /// 远程访问响应信息类--远程设置定位设备-响应
    /// </summary>
    public class PointingDeviceData
    {
        /// <summary>
        /// Same wrapper layout as SubdomainData: a request id and a Data object that is null until
        /// assigned or read from JSON.
        /// </summary>
        private int requestId;
        private PointingDeviceDataInfo data;

        /// <summary>
        /// 请求Id
        /// </summary>
        public int RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public PointingDeviceDataInfo Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    /// <summary>
    /// 远程访问响应信息类--远程设置定位设备-响应--数据
    /// </summary>
    public class PointingDeviceDataInfo
    {
        /// <summary>
        /// Backing fields for the device record; each keeps its type default (0, null or false)
        /// until a setter or the JSON reader assigns it.
        /// </summary>
        private int id;
        private string cdKey;
        private string state;
        private string name;
        private string version;
        private string area;
        private string appendArea;
        /// <summary>
        /// ip and port also feed the read-only Host, TCPHost and TCPPort views below. Those views
        /// are computed on each read, so they follow any later change to Ip or Port.
        /// </summary>
        private string ip;
        private int port;
        /// <summary>
        /// location is stored apart from the X, Y and Z coordinates; the class never derives one
        /// from the other, so callers must keep them consistent themselves.
        /// </summary>
        private float location;
        private float coordinateX;
        private float coordinateY;
        private float coordinateZ;
        private string subdomain;
        /// <summary>
        /// Two independent flags; nothing ties entrance and export to each other or to the
        /// subdomain string.
        /// </summary>
        private bool entrance;
        private bool export;
        /// <summary>
        /// Integer and float settings stored as given; no range is enforced, so zero or negative
        /// values pass through unchanged.
        /// </summary>
        private int ranDomDis;
        private int refAnchor;
        private float refAnchorLocation;
        private int tunnelLengthAnchor;

        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 设备CD秘钥
        /// </summary>
        public string CDkey
        {
            get
            {
                return cdKey;
            }
            set
            {
                cdKey = value;
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }
        /// <summary>
        /// 区域
        /// </summary>
        public string Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
            }
        }
        /// <summary>
        /// 附加区域
        /// </summary>
        public string AppendArea
        {
            get
            {
                return appendArea;
            }
            set
            {
                appendArea = value;
            }
        }
        /// <summary>
        /// Ip地址
        /// </summary>
        public string Ip
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }
        /// <summary>
        /// 端口号
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }
        /// <summary>
        /// 位置
        /// </summary>
        public float Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        /// <summary>
        /// 坐标X
        /// </summary>
        public float CoordinateX
        {
            get
            {
                return coordinateX;
            }
            set
            {
                coordinateX = value;
            }
        }
        /// <summary>
        /// 坐标Y
        /// </summary>
        public float CoordinateY
        {
            get
            {
                return coordinateY;
            }
            set
            {
                coordinateY = value;
            }
        }
        /// <summary>
        /// 坐标Z
        /// </summary>
        public float CoordinateZ
        {
            get
            {
                return coordinateZ;
            }
            set
            {
                coordinateZ = value;
            }
        }
        /// <summary>
        /// 子域
        /// </summary>
        public string Subdomain
        {
            get
            {
                return subdomain;
            }
            set
            {
                subdomain = value;
            }
        }
        /// <summary>
        /// 启用出入口模式
        /// </summary>
        public bool Entrance
        {
            get
            {
                return entrance;
            }
            set
            {
                entrance = value;
            }
        }
        /// <summary>
        /// 启用导出
        /// </summary>
        public bool Export
        {
            get
            {
                return export;
            }
            set
            {
                export = value;
            }
        }
        /// <summary>
        /// 随机比对间距
        /// </summary>
        public int RanDomDis
        {
            get
            {
                return ranDomDis;
            }
            set
            {
                ranDomDis = value;
            }
        }
        /// <summary>
        /// 参考锚杆号
        /// </summary>
        public int RefAnchor
        {
            get
            {
                return refAnchor;
            }
            set
            {
                refAnchor = value;
            }
        }
        /// <summary>
        /// 参考锚杆位置
        /// </summary>
        public float RefAnchorLocation
        {
            get
            {
                return refAnchorLocation;
            }
            set
            {
                refAnchorLocation = value;
            }
        }
        /// <summary>
        /// 隧道长度锚杆
        /// </summary>
        public int TunnelLengthAnchor
        {
            get
            {
                return tunnelLengthAnchor;
            }
            set
            {
                tunnelLengthAnchor = value;
            }
        }

        /// <summary>
        /// Address and link of the device's client (LC_UWB, LC_NRF24): the record's Ip and Port;
        /// the program connects as a TCP client.
        /// </summary>
        public string Host => Ip;
        /// <summary>
        /// Returns the same value as Host, since both read ip. As get-only properties,
        /// Newtonsoft.Json writes these views into output JSON but cannot set them from input, so
        /// incoming values for them are dropped.
        /// </summary>
        public string TCPHost => Ip;
        /// <summary>
        /// Reads port on each call; with Port left unset it returns 0.
        /// </summary>
        public int TCPPort => Port;
        /// <summary>
        /// A constant string that is the same for every instance and does not depend on Ip, Port or
        /// any other field.
        /// </summary>
        public string Way => "TCPClient";
        /// <summary>
        /// Fields that BeaconAnchorDeviceModel.BeaconAnchorDeviceChange reads.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Auto-properties with no backing fields among the private ones above and no link to Ip,
        /// Name or Area; they stay null or 0 unless something assigns them.
        /// </summary>
        public string Server { get; set; }
        public int Interval { get; set; }
        public string Place { get; set; }
        public string Description { get; set; }
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string Flag { get; set; }
    }
    #endregion
    #region 远程访问响应信息类--远程设置人脸设备-响应
    /// <summary>
    /// 远程访问响应信息类--远程设置人脸设备-响应
    /// </summary>
    public class FaceDeviceData
    {
        /// <summary>
        /// Same wrapper layout as the other replies: a request id and a Data object that is null
        /// until assigned or read from JSON.
        /// </summary>
        private int requestId;
        private FaceDeviceDataInfo data;

        /// <summary>
        /// 请求Id
        /// </summary>
        public int RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public FaceDeviceDataInfo Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    /// <summary>
    /// 远程访问响应信息类--远程设置人脸设备-响应--数据
    /// </summary>
    public class FaceDeviceDataInfo
    {
        /// <summary>
        /// Follows the positioning-device fields without appendArea, entrance, export, ranDomDis
        /// and the three anchor fields, and adds direction, mode, repeatEntrance and timeSync.
        /// </summary>
        private int id;
        private string cdKey;
        private string state;
        private string name;
        private string version;
        private string area;
        private string ip;
        private int port;
        /// <summary>
        /// direction is a free string; no set of allowed values is checked here.
        /// </summary>
        private string direction;
        private float location;
        private float coordinateX;
        private float coordinateY;
        private float coordinateZ;
        private string subdomain;
        private string mode;
        private bool repeatEntrance;
        /// <summary>
        /// Both flags default to false when the JSON omits them.
        /// </summary>
        private bool timeSync;
        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 设备CD秘钥
        /// </summary>
        public string CDkey
        {
            get
            {
                return cdKey;
            }
            set
            {
                cdKey = value;
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }
        /// <summary>
        /// 区域
        /// </summary>
        public string Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
            }
        }
       
        /// <summary>
        /// Ip地址
        /// </summary>
        public string Ip
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }
        /// <summary>
        /// 端口号
        /// </summary>
        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }
        /// <summary>
        /// 方向
        /// </summary>
        public string Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }
        /// <summary>
        /// 位置
        /// </summary>
        public float Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        /// <summary>
        /// 坐标X
        /// </summary>
        public float CoordinateX
        {
            get
            {
                return coordinateX;
            }
            set
            {
                coordinateX = value;
            }
        }
        /// <summary>
        /// 坐标Y
        /// </summary>
        public float CoordinateY
        {
            get
            {
                return coordinateY;
            }
            set
            {
                coordinateY = value;
            }
        }
        /// <summary>
        /// 坐标Z
        /// </summary>
        public float CoordinateZ
        {
            get
            {
                return coordinateZ;
            }
            set
            {
                coordinateZ = value;
            }
        }
        /// <summary>
        /// 子域
        /// </summary>
        public string Subdomain
        {
            get
            {
                return subdomain;
            }
            set
            {
                subdomain = value;
            }
        }
        /// <summary>
        /// 模式：None-无,I-入,O-出
        /// </summary>
        public string Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        /// <summary>
        /// 重复入场
        /// </summary>
        public bool RepeatEntrance
        {
            get
            {
                return repeatEntrance;
            }
            set
            {
                repeatEntrance = value;
            }
        }
        /// <summary>
        /// 时间同步
        /// </summary>
        public bool TimeSync
        {
            get
            {
                return timeSync;
            }
            set
            {
                timeSync = value;
            }
        }
        /// <summary>
        /// 设备序列号
        /// </summary>
        public string SerialNo { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 连接信息 / 状态信息 (RuiYing terminals)
        /// </summary>
        public string ConnectInfo { get; set; }
        /// <summary>
        /// Plain strings set by whoever fills the record; neither is derived from state, Ip or
        /// Port.
        /// </summary>
        public string EnableInfo { get; set; }

        /// <summary>
        /// Declaring the two-argument constructor removes the compiler's implicit parameterless
        /// one. Without this line, new FaceDeviceDataInfo() and object initializers would not
        /// compile, and Newtonsoft.Json would have to build instances through the two-argument
        /// constructor instead.
        /// </summary>
        public FaceDeviceDataInfo() { }

        /// <summary>
        /// The parameters share the property names, so the body uses this. to reach the properties.
        /// A bare Ip = Ip would assign the parameter to itself and leave the property null. Every
        /// other member keeps its default value.
        /// </summary>
        public FaceDeviceDataInfo(string Ip, string SerialNo)
        {
            this.Ip = Ip;
            this.SerialNo = SerialNo;
        }
    }
    #endregion
    #region 远程访问响应信息类--人脸设备--下发人员
    /// <summary>
    /// 远程访问响应信息类--人脸设备--下发人员
    /// </summary>
    public class FacePersonsIssueClass
    {
        /// <summary>
        /// Holds a request id, the device serial number and a person key. Both strings are stored
        /// unchecked, so null or empty values pass through.
        /// </summary>
        private int requestId;
        /// <summary>
        /// Holds the same kind of value that FaceDeviceDataInfo keeps in SerialNo; nothing here
        /// links the two records.
        /// </summary>
        private string serialNo;
        private string personWno;

        /// <summary>
        /// 请求Id
        /// </summary>
        public int RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }
        /// <summary>
        /// 设备流水号
        /// </summary>
        public string SerialNo
        {
            get
            {
                return serialNo;
            }
            set
            {
                serialNo = value;
            }
        }
        /// <summary>
        /// 人员唯一标识
        /// </summary>
        public string PersonWno
        {
            get
            {
                return personWno;
            }
            set
            {
                personWno = value;
            }
        }
    }
    #endregion
}
