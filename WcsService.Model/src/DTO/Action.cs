using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.DTO.Model;
using WcsShare.Util;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// This service sends a signal to a component that enables some signaling.
    /// Depending on the parameters of this request, different signalling types can be enabled.
    /// </summary>
    [Serializable]
    [Route("/send/activatecomponentsignaling/{DeviceSerial}/{LogicalId}", "POST")]
    [Api(Description = "This service sends a signal to a component that enables some signaling. Depending on the parameters of this request, different signalling types can be enabled.")]
    [Route("/send/activatecomponentsignaling/{DeviceSerial}/{LogicalId}", "GET")]
    public sealed class SendActivateComponentSignaling : PerDeviceRequest<bool>
    {
        /// <summary>
        /// For which component ID should we activate the signaling? You cannot enable signaling for central, repeater or broadcast targets.
        /// </summary>
        [ApiMember(Name = "LogicalId", ParameterType = "path", DataType = "uint", IsRequired = true, Description = "For which component ID should we activate the signaling? You cannot enable signaling for central, repeater or broadcast targets.")]
        public uint LogicalId { get; set; }

        /// <summary>
        /// Should we enable the acoustic signaling (i.e. the component will enable its buzzer and make noise for a certain time)?
        /// </summary>
        [ApiMember(Name = "Acoustic", ParameterType = "query", DataType = "bool", IsRequired = false, Description = "Should we enable the acoustic signaling (i.e. the component will enable its buzzer and make noise for a certain time)? Default: no.")]
        public bool Acoustic { get; set; }

        /// <summary>
        /// Should we simulate a real alarm message, i.e. should the component sent a alarm message to its master?
        /// </summary>
        [ApiMember(Name = "TestAlarm", ParameterType = "query", DataType = "bool", IsRequired = false, Description = "Should we simulate a real alarm message, i.e. should the component sent a alarm message to its master? Default: no.")]
        public bool TestAlarm { get; set; }

        /// <summary>
        /// Should the component enable its LED and show a red light?
        /// </summary>
        [ApiMember(Name = "Optical", ParameterType = "query", DataType = "bool", IsRequired = false, Description = "Should the component enable its LED and show a red light? Default: no.")]
        public bool Optical { get; set; }

        /// <summary>
        /// Should the component enable its LED and show depending on the configuration of the backup buzzer a red light (=buzzer on) or a yellow light(=buzzer of)?
        /// </summary>
        [ApiMember(Name = "ShowBuzzerConfiguration", ParameterType = "query", DataType = "bool", IsRequired = false, Description = "Should the component enable its LED and show depending on the configuration of the backup buzzer a red light (=buzzer on) or a yellow light(=buzzer of)? Default: no.")]
        public bool ShowBuzzerConfiguration { get; set; }

        /// <summary>
        /// Logs every signalling flag, including those left off, so the line shows exactly which
        /// kinds of signalling were asked for. Booleans print as True or False.
        /// </summary>
        public override string ToString()
        {
            // For example, LogicalId 5 with only Optical set appends "LogicalId=5 Acoustic=False
            // TestAlarm=False Optical=True ShowBuzzerConfiguration=False" after the base text.
            return String.Format("{0} LogicalId={1} Acoustic={2} TestAlarm={3} Optical={4} ShowBuzzerConfiguration={5}",
            base.ToString(), LogicalId, Acoustic, TestAlarm, Optical, ShowBuzzerConfiguration);
        }
    }    

    /// <summary>
    /// This service allows you to retrieve the status and the result of asynchronous actions. You query it with the command id that you received 
    /// during your initial request. If the command is finished, the result of this service will contain the result of the command. Subsequent 
    /// requests with the same command ID will result in an error.
    /// </summary>
    [Serializable]
    [Route("/send/getcommandstatus/{DeviceSerial}/{CommandIds}", "POST")]
    [Api(Description = "This service allows you to retrieve the status and the result of asynchronous actions. " +
        "You query it with the command id that you received during your initial request. If the command is finished, the result of this service " +
        "will contain the result of the command. Subsequent requests with the same command ID will result in an error."
    )]
    [Route("/send/getcommandstatus/{DeviceSerial}/{CommandIds}", "GET")]
    public sealed class GetCommandStatus : PerDeviceRequest<IDynamicCommandResultDto[]>
    {
        /// <summary>
        /// IDs of the command for which the status should be retrieved
        /// </summary>
        [ApiMember(Name = "CommandIds", Description = "IDs of the command for which the status should be retrieved", ParameterType = "path", DataType = "string[]", IsRequired = true)]
        public string[] CommandIds { get; set; }


        /// <summary>
        /// CommandIds starts as an empty array rather than null. ToString passes it straight to
        /// string.Join, which throws ArgumentNullException on a null array.
        /// </summary>
        public GetCommandStatus()
        {
            CommandIds = new string[0];
        }

        public override string ToString()
        {
            // Ids are joined without brackets, so two ids "a" and "b" log as "CommandIds=a,b", and
            // no ids log as "CommandIds=".
            return String.Format("{0} CommandIds={1}",
                                 base.ToString(),
                                 string.Join(",", CommandIds));
        }
    }

    /// <summary>
    /// This service sends an arbitrary frame to a device defined by its serial
    /// </summary>
    [Serializable]
    [Api(Description = @"This service sends an arbitrary frame to a device defined by its serial")]
    [Route("/send/frame/{DeviceSerial}/{Data}", "POST")]
    [Route("/send/frame/{DeviceSerial}/{Data}", "GET")]
    public sealed class SendFrame : PerDeviceRequest<bool>
    {
        /// <summary>
        /// Frame data to send, without length and checksum
        /// </summary>
        [ApiMember(Name = "Data", Description = "Frame data to send, without length and checksum", ParameterType = "path", DataType = "byte", IsRequired = true)]
        public byte[] Data { get; set; }

        /// <summary>
        /// Data has no default and no constructor sets it, so a request built without a frame
        /// reaches this call with Data still null.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} Data=[{1}]", base.ToString(), QuaraTro.Utilities.Converter.Bytes2HexStr(Data, true));
        }
    }

    /// <summary>
    /// This service retrieves the connection string for a certain device which contains information 
    /// about how the device is connected to Wcs.
    /// </summary>
    [Serializable]
    [Route("/send/requestdeviceip", "POST")]
    [Route("/send/requestdeviceip/{DeviceSerial}", "GET")]
    [Api(Description = "This service retrieves the connection string for a certain device which contains information " +
                       "about how the device is connected to Wcs.")]
    public sealed class SendRequestDeviceConnectionDescriptor : PerDeviceRequest<SendRequestDeviceConnectionDescriptorDto>
    {
        /// <summary>
        /// Kept parameterless so the request can be created empty and then filled from the route.
        /// Only the GET route carries DeviceSerial in the path; a POST to "/send/requestdeviceip"
        /// must supply DeviceSerial some other way.
        /// </summary>
        public SendRequestDeviceConnectionDescriptor()
        {
        }
    }

    /// <summary>
    /// This service allows writing EventLogEntries to the server
    /// </summary>
    [Serializable]
    [Api(Description = "This service allows writing EventLogEntries to the server")]
    [Route("/send/eventlogentry", "POST")]
    [Route("/send/eventlogentry", "GET")]
    public sealed class SendWriteEventLogEntries : PerDeviceRequest<bool>
    {
        /// <summary>
        /// Data that will be used to create event log entries
        /// </summary>
        [ApiMember(Name = "Data", Description = "Data that will be used to create event log entries", IsRequired = true)]
        public SimpleEventLogEntryDto[] Data { get; set; }

        /// <summary>
        /// Data defaults to an empty array because ToString reads Data.Length directly and would
        /// throw NullReferenceException on null.
        /// </summary>
        public SendWriteEventLogEntries()
        {
            Data = new SimpleEventLogEntryDto[0];
        }

        public override string ToString()
        {
            // Unlike its sibling requests, this skips base.ToString and logs only the entry count,
            // not the entries. For serial 1234 with three entries the result is
            // "SendWriteEventLogEntries(1234,3)". A Data set to null after construction makes this
            // line throw.
            return String.Format("{0}({1},{2})", GetType().Name, DeviceSerial, Data.Length);
        }
    }

    /// <summary>
    /// This service sends a signal to a component via the central device advising the component to reset its battery status and immediatly re-measure its battery.
    /// </summary>
    [Serializable]
    [Api(Description = "This service sends a signal to a component via the central device advising the component to reset its battery status and immediatly re-measure its battery.")]
    [Route("/send/resetcomponentbattery/{DeviceSerial}/{LogId}", "GET")]
    [Route("/send/resetcomponentbattery/{DeviceSerial}/{LogId}", "POST")]
    public sealed class SendResetComponentBattery : PerDeviceRequest<bool>
    {
        /// <summary>
        /// LogId of the component
        /// </summary>
        [ApiMember(Name = "LogId", Description = "LogId of the component", ParameterType = "path", DataType = "byte", IsRequired = true)]
        public byte LogId { get; set; }

        /// <summary>
        /// LogId is a byte, so only 0 to 255 can be addressed through this request.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} LogId={1}", base.ToString(), LogId);
        }
    }

    /// <summary>
    /// This service sends a signal to a component via the central device advising the component to reset any faults it has.
    /// </summary>
    [Serializable]
    [Api(Description = "This service sends a signal to a component via the central device advising the component to reset any faults it has.")]
    [Route("/send/resetcomponentfault/{DeviceSerial}/{LogId}", "POST")]
    [Route("/send/resetcomponentfault/{DeviceSerial}/{LogId}", "GET")]
    public sealed class SendResetComponentFault : PerDeviceRequest<bool>
    {
        /// <summary>
        /// LogId of the component
        /// </summary>
        [ApiMember(Name = "LogId", Description = "LogId of the component", ParameterType = "path", DataType = "byte", IsRequired = true)]
        public byte LogId { get; set; }

        /// <summary>
        /// LogId is a byte, so only 0 to 255 can be addressed through this request.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} LogId={1}", base.ToString(), LogId);
        }
    }

    /// <summary>
    /// This service sends a request for component values (signal strength, version, battery values) to a device and waits for 
    /// the values to return. This service is executed asynchronously.
    /// </summary>
    [Serializable]
    [Api(Description = "This service sends a request for component values (signal strength, version, battery values) to a device and waits for the values to return. " +
        "This service is executed asynchronously.")]
    [Route("/send/readcomponentvalues/{DeviceSerial}/{LogId}", "POST")]
    [Route("/send/readcomponentvalues/{DeviceSerial}/{LogId}", "GET")]
    public sealed class SendReadComponentValues : PerDeviceRequest<IDynamicCommandResultDto>
    {
        /// <summary>
        /// LogId to read values from
        /// </summary>
        [ApiMember(Name = "LogId", Description = "LogId to read values from", ParameterType = "path", DataType = "byte", IsRequired = true)]
        public byte LogId { get; set; }

        /// <summary>
        /// The response is an IDynamicCommandResultDto because this command runs asynchronously.
        /// Its values are fetched later through GetCommandStatus with the command id it returns.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} LogId={1}", base.ToString(), LogId);
        }
    }

    /// <summary>
    /// This service allows one to write parameter in the central device.
    /// </summary>
    [Serializable]
    [Api(Description = "This service allows one to write parameter in the central device.")]
    [Route("/send/writeparameter/{DeviceSerial}/{ParameterName}/{Value}", "POST")]
    [Route("/send/writeparameter/{DeviceSerial}/{ParameterName}/{Value}", "GET")]
    public sealed class SendWriteParameter : PerDeviceRequest<bool>
    {
        /// <summary>
        /// Value to be written
        /// </summary>
        [ApiMember(Name = "Value", ParameterType = "path", DataType = "uint", IsRequired = true, Description =
            @"Specify what value should be written")]
        public uint Value { get; set; }

        /// <summary>
        /// Name of the parameter to be written
        /// </summary>
        [ApiMember(Name = "ParameterName", ParameterType = "path", DataType = "string", IsRequired = true, Description =
            "Specify which parameter should be written. Currently, the following names are supported:<br>" +
            "<ul>" +
            "<li>AcousticSignalFilter</li>" +
            "<li>AdditionalDisplay</li>" +
            "<li>AutoReactExtSig</li>" +
            "<li>AutoReactExtSigAfter</li>" +
            "<li>AutoResetMalfunction</li>" +
            "<li>ChannelGroup</li>" +
            "<li>FactorySettingsVersion</li>" +
            "<li>Next</li>" +
            "<li>Norm</li>" +
            "<li>OpticalSignalFilter</li>" +
            "<li>PIN</li>" +
            "<li>Reminder</li>" +
            "<li>Sensitivity</li>" +
            "<li>SerialNumber</li>" +
            "<li>Key</li>" +
            "</ul>")]
        public string ParameterName { get; set; }

        /// <summary>
        /// Value and ParameterName get explicit defaults so a request built without them logs
        /// "Name= Value=0" instead of holding null.
        /// </summary>
        public SendWriteParameter()
        {
            Value = 0;
            ParameterName = "";
        }

        public override string ToString()
        {
            // Value is wrapped in a one-element array, so the join yields just that number. Value
            // 42 prints "Value=42" with no separator.
            return String.Format("{0} Name={1} Value={2}", base.ToString(), ParameterName, String.Join(",", new object[] { Value }));
        }
    }

    /// <summary>
    /// This service gets an overview of all connected central devices for which the user has rights (this may be expensive!)
    /// </summary>
    [Serializable]
    [Route("/view/overview/{CultureInfo}", "GET")]
    [Api(Description = "This service gets an overview of all connected central devices for which the user has rights (this may be expensive!)")]
    [Route("/view/overview", "POST")]
    public sealed class GetViewOverview : Request<ViewOverviewDto[]>, ICulturedRequest
    {
        /// <summary>
        /// Culture name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx
        /// </summary>
        [ApiMember(Name = "CultureInfo", ParameterType = "path", DataType = "string", IsRequired = true, Description =
            "Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx")]
        public string CultureInfo { get; set; }

        /// <summary>
        /// This request derives from Request, not PerDeviceRequest, so it carries no DeviceSerial
        /// and covers every device the user may see. Only the GET route takes CultureInfo from the
        /// path; the POST route "/view/overview" has no slot for it.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}(Culture={1})", base.ToString(), CultureInfo);
        }
    }

    /// <summary>
    /// This service sets the MAC address of a device defined by it's serial
    /// </summary>
    [Route("/centraldevicemacaddress/{DeviceSerial}/set", "POST")]
    [Route("/centraldevicemacaddress/{DeviceSerial}/set", "GET")]
    [Api(Description = "This service sets the MAC address of a device defined by it's serial")]
    [Serializable]
    public sealed class SetCentralDeviceMacAddress : PerDeviceRequest<bool>
    {
        /// <summary>
        /// Mac address to set, formatted as "XX:XX:XX:XX:XX:XX"
        /// </summary>
        [ApiMember(Name = "MacAddress", Description = "MAC address to set, formatted as \"XX:XX:XX:XX:XX:XX\"", ParameterType = "query", DataType = "string", IsRequired = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// MacAddress is an optional query value and may be null. String.Format prints null as an
        /// empty string, so the line then ends in "MacAddress=".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} MacAddress={1}", base.ToString(), MacAddress);
        }
    }

    /// <summary>
    /// A mobile device can use this service to register for push notifications
    /// </summary>
    [Serializable]
    [Route("/user/setdevicestatus/{PushId}/{EnableEventPushMessages}", "GET")]
    [Route("/user/setdevicestatus/{PushId}/{EnableEventPushMessages}", "POST")]
    [Api(Description = "A mobile device can use this service to register for push notifications")]
    public sealed class SetDeviceStatus : Request<bool>
    {
        /// <summary>
        /// Device ID that will be used to uniquely identify the device. Create it according to the rules of your platform.
        /// </summary>
        [ApiMember(Name = "PushId", Description = "Device ID that will be used to uniquely identify the device. Create it according to the rules of your platform.", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string PushId { get; set; }

        /// <summary>
        /// True if your application wants to receive push messages of type "Event", false otherwise. Note that
        /// those messages occur very often! You may want to disable this to save battery life.
        /// </summary>
        [ApiMember(Name = "EnableEventPushMessages", Description = "True if your application wants to receive push messages of type \"Event\", false otherwise. Note that " +
         "those messages occur very often! You may want to disable this to save battery life.", ParameterType = "path", DataType = "bool", IsRequired = true)]
        public bool EnableEventPushMessages { get; set; }

        /// <summary>
        /// Both values are path segments on both routes, so neither can be left out of the URL.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}(PushId={1}, EnableEventPushMessages={2})",
                                 base.ToString(), PushId, EnableEventPushMessages);
        }
    }

    /// <summary>
    /// A mobile device can use this service to register for push notifications
    /// </summary>
    [Serializable]
    [Route("/user/registerpush/{PushId}/{DeviceType}", "POST")]
    [Route("/user/registerpush/{PushId}/{DeviceType}", "GET")]
    [Api(Description = "A mobile device can use this service to register for push notifications")]
    public sealed class SetRegisterPushId : Request<bool>
    {
        /// <summary>
        /// Device ID that will be used to uniquely identify the device. Create it according to the rules of your platform.
        /// </summary>
        [ApiMember(Name = "PushId", Description = "Device ID that will be used to uniquely identify the device. Create it according to the rules of your platform.", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string PushId { get; set; }

        /// <summary>
        /// The OS this device uses (determines handling of push messages). Allowed values are "Android" and "iOS".
        /// </summary>
        [ApiMember(Name = "DeviceType", Description = "The OS this device uses (determines handling of push messages). Allowed values are \"Android\" and \"iOS\".", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string DeviceType { get; set; }

        /// <summary>
        /// DeviceType is logged as received. Nothing in this class limits it to "Android" or "iOS".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}(PushId={1}, DeviceType={2})",
                                 base.ToString(), PushId, DeviceType);
        }
    }    

    /// <summary>
    /// This service sends a command to request values like version, signal strength and battery strength from a
    /// given component. The service completes when the request was successfully send.
    /// </summary>
    [Serializable]
    [Route("/send/requestcomponentvalues/{DeviceSerial}/{LogId}", "POST")]
    [Api(Description = "This service sends a command to request values like version, signal strength and battery strength from a " +
        "given component. The service completes when the request was successfully send.")]
    [Route("/send/requestcomponentvalues/{DeviceSerial}/{LogId}", "GET")]
    public sealed class SendRequestComponentValues : PerDeviceRequest<bool>
    {
        /// <summary>
        /// LogId to read values from
        /// </summary>
        [ApiMember(Name = "LogId", Description = "LogId to read values from", ParameterType = "path", DataType = "byte", IsRequired = true)]
        public byte LogId { get; set; }

        /// <summary>
        /// Unlike SendReadComponentValues, which has the same route shape, this returns only a
        /// bool. It reports that the request went out and carries none of the component values.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} LogId={1}", base.ToString(), LogId);
        }
    }

    /// <summary>
    /// This service returns all CentralDeviceVersion for a device defined by it's serial
    /// </summary>
    [Route("/centraldeviceversion/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns all CentralDeviceVersion for a device defined by it's serial")]
    [Route("/centraldeviceversion/{DeviceSerial}", "POST")]
    [Serializable]
    public sealed class GetCentralDeviceVersion : TimedRequest<CentralDeviceVersionDto[]>
    {
    }

    /// <summary>
    /// This service sends a command to start measuring the signal strength between 
    /// a specified component and multiple masters. The command is executed asynchronously.
    /// </summary>
    [Serializable]
    [Api(Description = "This service sends a command to start measuring the signal strength between a specified component and multiple masters. " +
        "The command is executed asynchronously.")]
    [Route("/send/measuresignalstrength/{DeviceSerial}/{MasterIds}/{Channels}/{MeasureComponentId}", "POST")]
    [Route("/send/measuresignalstrength/{DeviceSerial}/{MasterIds}/{Channels}/{MeasureComponentId}", "GET")]
    public sealed class SendMeasureSignalStrength : PerDeviceRequest<IDynamicCommandResultDto>
    {
        /// <summary>
        /// Master Components to measure with
        /// </summary>
        [ApiMember(Name = "MasterIds", Description = "Master Components to measure with", ParameterType = "path", DataType = "uint[]", IsRequired = true)]
        public uint[] MasterIds { get; set; }

        /// <summary>
        /// Channels to measure with
        /// </summary>
        [ApiMember(Name = "Channels", Description = "Channels to measure with", ParameterType = "path", DataType = "byte[]", IsRequired = true)]
        public byte[] Channels { get; set; }

        /// <summary>
        /// Target Component to measure
        /// </summary>
        [ApiMember(Name = "MeasureComponentId", Description = "The target component", ParameterType = "path", DataType = "uint", IsRequired = true)]
        public uint MeasureComponentId { get; set; }

        /// <summary>
        /// MasterIds and Channels must be set before this is called. Neither has a default, and
        /// String.Join throws ArgumentNullException on a null array.
        /// </summary>
        public override string ToString()
        {
            // For example, target 5 with masters {3,7} and channels {1,2} appends "Target=5
            // MasterIds=3,7 Channels=1,2". The two arrays are printed separately, and nothing here
            // matches them up by length.
            return String.Format("{0} Target={1} MasterIds={2} Channels={3}",
                base.ToString(), MeasureComponentId, String.Join(",", MasterIds), String.Join(",", Channels));
        }
    }

    /// <summary>
    /// This service returns a array of all authorized device connections
    /// </summary>
    [Route("/connections/", "GET")]
    [Api(Description = "This service returns a array of all authorized device connections")]
    [Route("/connections/", "POST")]
    [Serializable]
    public sealed class GetConnections : Request<ConnectionDto[]>
    {
    }

    /// <summary>
    /// This service sets the description of a device defined by it's serial
    /// </summary>
    [Route("/centraldevicedescription/{DeviceSerial}/set/{Description}", "GET")]
    [Api(Description = "This service sets the description of a device defined by it's serial")]
    [Route("/centraldevicedescription/{DeviceSerial}/set/{Description}", "POST")]
    [Serializable]
    public sealed class SetCentralDeviceDescription : PerDeviceRequest<bool>
    {
        /// <summary>
        /// Description to set
        /// </summary>
        [ApiMember(Name = "Description", Description = "Description to set", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string Description { get; set; }

        /// <summary>
        /// Description is a path segment on both routes, so it arrives URL-decoded and is logged as
        /// is.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} Description={1}", base.ToString(), Description);
        }
    }

    /// <summary>
    /// This service returns a connection of a device defined by it's serial, if existant
    /// </summary>
    [Route("/connection/{DeviceSerial}", "POST")]
    [Route("/connection/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns a connection of a device defined by it's serial, if existant")]
    [Serializable]
    public sealed class GetConnection : PerDeviceRequest<ConnectionDto>
    {
    }

    /// <summary>
    /// This service sends an unpause command to a device. This command is executed asynchronously.
    /// </summary>
    [Serializable]
    [Route("/send/unpause/{DeviceSerial}", "GET")]
    [Api(Description =
        @"This service sends an unpause command to a device. This command is executed asynchronously.")]
    [Route("/send/unpause/{DeviceSerial}", "POST")]
    public sealed class SendUnpauseCentralDevice : PerDeviceRequest<IDynamicCommandResultDto>
    {
    }

    /// <summary>
    /// This service sends a pause command to a device. A paused device is still connected but the server does not interact with it.
    /// You can unpause a paused device by sending an unpaused command.
    /// </summary>
    [Serializable]
    [Route("/send/pause/{DeviceSerial}", "GET")]
    [Api(Description = "This service sends a pause command to a device. A paused device is still connected but the server does not interact with it. " +
        "You can unpause a paused device by sending an unpaused command.")]
    [Route("/send/pause/{DeviceSerial}", "POST")]
    public sealed class SendPauseCentralDevice : PerDeviceRequest<bool>
    {
    }

    /// <summary>
    /// This service sets the password of the connected user
    /// </summary>
    [Serializable]
    [Api(Description = "This service sets the password of the connected user")]
    [Route("/user/setpassword/{NewPassword}", "POST")]
    [Route("/user/setpassword/{NewPassword}", "GET")]
    public sealed class SetUserPassword : Request<bool>
    {
        /// <summary>
        /// Password to set
        /// </summary>
        [ApiMember(Name = "NewPassword", Description = "Password to set", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// This service returns the user-authorizations of the connected user
    /// </summary>
    [Route("/user/authorization", "POST")]
    [Serializable]
    [Route("/user/authorization", "GET")]
    [Api(Description = "This service returns the user-authorizations of the connected user")]
    public sealed class GetUserAuthorization : Request<AuthorizationDto>
    {
    }

    /// <summary>
    /// This service returns the ComponentStatus as specified by the request
    /// </summary>
    [Serializable]
    [Route("/componentstatus/{DeviceSerial}", "POST")]
    [Api(Description = "This service returns the ComponentStatus as specified by the request")]
    [Route("/componentstatus/{DeviceSerial}", "GET")]
    public sealed class GetComponentStatus : ComponentRequest<ComponentStatusDto[]>
    {
    }

    /// <summary>
    /// This service returns all recorded event log entries for a device that match the criteria specified in the request.
    /// </summary>
    [Serializable]
    [Route("/eventlogentry/{DeviceSerial}", "POST")]
    [Api(Description = "This service returns all recorded event log entries for a device that match the criteria specified in the request.")]
    [Route("/eventlogentry/{DeviceSerial}", "GET")]
    public sealed class GetEventLogEntries : TimedRequest<EventLogEntryDto[]>, IEventLogEntriesRequest
    {
        /// <summary>
        /// Types specifies, which types should be included in the response. If the parameter is not given, all types will
        /// be included in the response.
        /// </summary>
        [ApiMember(Name = "Types", ParameterType = "query", DataType = "string[]", IsRequired = false, Description =
            "Types specifies, which types should be included in the response. If the parameter is not given, all types will " +
            "be included in the response.")]
        public string[] Types { get; set; }

        /// <summary>
        /// Severities specifies, which severities should be included in the response. If the parameter is not given, all
        /// severities will be included in the response.
        /// </summary>
        [ApiMember(Name = "Severities", ParameterType = "query", DataType = "string[]", IsRequired = false, Description =
            "Severities specifies, which severities should be included in the response. If the parameter is not given, all " +
            "severities will be included in the response.")]
        public string[] Severities { get; set; }

        /// <summary>
        /// AffectedIds specifies, that entries containing only those ids should be included in the response. If the parameter
        /// is not given, this filter wont be applied.
        /// </summary>
        [ApiMember(Name = "AffectedIds", ParameterType = "query", DataType = "uint[]", IsRequired = false, Description =
            "AffectedIds specifies, that entries containing only those ids should be included in the response. If the parameter " +
            "is not given, this filter wont be applied")]
        public uint[] AffectedIds { get; set; }


        /// <summary>
        /// Empty arrays stand for a filter that was not given, which the member docs say means no
        /// filtering for that criterion. ToString still checks for null, since a filter can be set
        /// to null after construction.
        /// </summary>
        public GetEventLogEntries()
        {
            Types = new string[0];
            Severities = new string[0];
            AffectedIds = new uint[0];
        }

        /// <summary>
        /// Only filters that hold values are appended, so an unfiltered request logs as just the
        /// base text.
        /// </summary>
        public override string ToString()
        {
            var s = new System.Text.StringBuilder();
            s.Append(base.ToString());
            // With Types {"A","B"} this appends " Types=[A,B]"; an empty or null Types adds
            // nothing.
            if(Types != null && Types.Length > 0)
            {
                s.AppendFormat(" Types=[{0}]", String.Join(",", Types));
            }
            if(Severities != null && Severities.Length > 0)
            {
                s.AppendFormat(" Severities=[{0}]", String.Join(",", Severities));
            }
            // AffectedIds are uints joined with commas; {4,9} appends " AffectedIds=[4,9]".
            if(AffectedIds != null && AffectedIds.Length > 0)
            {
                s.AppendFormat(" AffectedIds=[{0}]", String.Join(",", AffectedIds));
            }
            return s.ToString();
        }
    }

    /// <summary>
    /// This service returns the LineStatus of a device
    /// </summary>
    [Route("/linestatus/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns the LineStatus of a device")]
    [Route("/linestatus/{DeviceSerial}", "POST")]
    [Serializable]
    public sealed class GetLineStatus : TimedRequest<LineStatusDto[]>
    {
    }
    /// <summary>
    /// This service sends a ResetCentral-Command to a device defined by it's serial
    /// </summary>
    [Route("/send/resetcentraldevice/{DeviceSerial}", "GET")]
    [Route("/send/resetcentraldevice/{DeviceSerial}", "POST")]
    [Api(Description = "This service sends a ResetCentral-Command to a device defined by it's serial")]
    [Serializable]
    public sealed class SendResetCentralDevice : PerDeviceRequest<bool>
    {
    }

    /// <summary>
    /// This service returns a decoded representation of components for a given device
    /// </summary>
    [Api(Description = "This service returns a decoded representation of components for a given device")]
    [Route("/component/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    [Route("/component/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Serializable]
    public sealed class GetDecodedComponents : PerDeviceRequest<DecodedComponentDto[]>, ICulturedRequest
    {
        /// <summary>
        /// Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx
        /// </summary>
        [ApiMember(Name = "CultureInfo", Description = "Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string CultureInfo { get; set; }

        /// <summary>
        /// CultureInfo is a path segment on both routes, so every call must carry a culture name.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} CultureInfo={1})", base.ToString(), CultureInfo);
        }
    }

    /// <summary>
    /// This service sends a Reset-Command with a certain flag to a device defined by it's serial
    /// </summary>
    [Serializable]
    [Api(Description = "This service sends a Reset-Command with a certain flag to a device defined by it's serial")]
    [Route("/send/reset/{DeviceSerial}/{Flag}", "POST")]
    [Route("/send/reset/{DeviceSerial}/{Flag}", "GET")]
    public sealed class SendReset : PerDeviceRequest<SendResetDto>
    {
        /// <summary>
        /// Reset-Flag to send
        /// </summary>
        [ApiMember(Name = "Flag", Description = "Reset-Flag to send", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string Flag { get; set; }

        /// <summary>
        /// Flag stays a string here and is logged as received. Nothing in this class checks its
        /// value.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} Flag={1}", base.ToString(), Flag);
        }
    }

    /// <summary>
    /// This service sets the email of the connected user
    /// </summary>
    [Api(Description = "This service sets the email of the connected user")]
    [Route("/user/setemail/{NewEmail}", "POST")]
    [Route("/user/setemail/{NewEmail}", "GET")]
    [Serializable]
    public sealed class SetUserEmail : Request<bool>
    {
        /// <summary>
        /// Email to set
        /// </summary>
        [ApiMember(Name = "NewEmail", Description = "Email to set", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string NewEmail { get; set; }
    }

    /// <summary>
    /// This service sets the family name of the connected user
    /// </summary>
    [Api(Description = "This service sets the family name of the connected user")]
    [Route("/user/setfamilyname/{NewFamilyName}", "GET")]
    [Route("/user/setfamilyname/{NewFamilyName}", "POST")]
    [Serializable]
    public sealed class SetUserFamilyName : Request<bool>
    {
        /// <summary>
        /// Family name to set
        /// </summary>
        [ApiMember(Name = "NewFamilyName", Description = "Family name to set", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string NewFamilyName { get; set; }
    }

    /// <summary>
    /// This service sets the given name of the connected user
    /// </summary>
    [Route("/user/setgivenname/{NewGivenName}", "POST")]
    [Route("/user/setgivenname/{NewGivenName}", "GET")]
    [Api(Description = "This service sets the given name of the connected user")]
    [Serializable]
    public sealed class SetUserGivenName : Request<bool>
    {
        /// <summary>
        /// Given name to set
        /// </summary>
        [ApiMember(Name = "NewGivenName", Description = "Given name to set", ParameterType = "path", DataType = "string", IsRequired = true)]
        public string NewGivenName { get; set; }
    }

}
