using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;
using QuataTix.Models.BusinessLogic.Communication.Messages.Request;

namespace QuataTix.Models.BusinessLogic.Communication.Messages
{
    /// <summary>
    /// Сериализатор сообщений
    /// </summary>
    public static class MessageSerializer
    {
	    /// <summary>
	    /// Deserializes raw to Echo message
	    /// </summary>
	    /// <param name="protocol">Message protocol</param>
	    /// <param name="escapedRaw">Raw data with escaped service bytes</param>
	    /// <returns>Echo message or null if raw data can't be deserialized</returns>
	    public static EchoMessage Deserialize(Protocol protocol, byte[] escapedRaw)
	    {
		    // The escaped service bytes are restored before the length and code are read.
		    var raw = EchoMessage.RestoreRaw(escapedRaw);
		    // Four bytes is the shortest frame taken: start, code, at least one more byte and end.
		    if (raw == null || raw.Length < 4) return null;
		    // The code at index 1 picks the echo type; an unknown code gives null, which callers
		    // treat as an invalid message.
		    switch ((InstructionCode)raw[1])
		    {
			    case InstructionCode.DataTransferring:
				    return new DataTransferring(protocol, raw);
			    case InstructionCode.ReadVariableEcho:
				    return new ReadVariableEcho(protocol, raw);
			    case InstructionCode.SetVariableSuccessEcho:
			    // Success and failure echoes share one type, which carries the result.
			    case InstructionCode.SetVariableFailedEcho:
				    return new SetVariableEcho(protocol, raw);
			    case InstructionCode.ControlCommandEcho:
				    return new ControlCommandEcho(protocol, raw);
			    default:
				    return null;
		    }
	    }

	    /// <summary>
	    /// Deserializes raw to Echo message
	    /// </summary>
	    /// <param name="escapedRaw">Raw data with escaped service bytes</param>
	    /// <returns>Echo message or null if raw data can't be deserialized</returns>
	    public static EchoMessage Deserialize(byte[] escapedRaw)
	    {
		    // Messages without a stated protocol are read as SCPv07, which has no checksum.
		    return Deserialize(Protocol.SCPv07, escapedRaw);
	    }

	    /// <summary>
	    /// Serializes request to raw data
	    /// </summary>
	    /// <param name="request">Request message</param>
	    /// <returns>Raw data with escaped service bytes</returns>
	    public static byte[] Serialize(RequestMessage request)
	    {
		    // Service bytes inside the payload are escaped so the receiver does not read them as
		    // frame delimiters.
		    return RequestMessage.EscapeRaw(request.Raw);
	    }
    }
}
