using QuataTix.Models.BusinessLogic.Communication.Messages.Request;
using QuataTix.Models.BusinessLogic.Communication.Messages.Echo;

namespace QuataTix.Models.BusinessLogic.Communication.Messages
{
    /// <summary>
    /// A static class responsible for ensuring that the response of the device corresponds to the request
    /// </summary>
    public static class ResponseVerifier
    {
        /// <summary>
        /// Verifies that the echo to the control command matches the controle command message.
        /// </summary>
        /// <param name="request">Control command message object.</param>
        /// <param name="response">Control command message echo object.</param>
        /// <returns></returns>
        /// <remarks>
        /// It is considered that the echo matches the incoming command when their sequnse numbers coincide.<br/><br/>
        /// Note for SCP v08.0 protocol, SCP v07.0 control command and echo do not contain required information.
        /// </remarks>
        public static bool Verify(ControlCommand request, ControlCommandEcho response)
        {
            // A missing request or echo never counts as a match, so callers get false rather than
            // an exception.
            if (request == null || response == null)
            {
                return false;
            }
            // When both messages use SCPv07, both SequenceNumber getters return 0, so any non-null
            // echo passes this check.
            return request.SequenceNumber == response.SequenceNumber;

        }
        /// <summary>
        /// Verifies that the echo of the data transferring command is not empty.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool Verify(DataTransferring response)
        {
            // Only null is rejected here. Whether the frame content is well formed is decided by
            // DataTransferring.IsValid.
            return response != null;
        }
        /// <summary>
        /// Verifies that the echo to the read variable command matches the read variable message.
        /// </summary>
        /// <param name="request">Read variable message object.</param>
        /// <param name="response">Read variable message echo object.</param>
        /// <returns></returns>
        /// <remarks>
        /// It is first considered that the echo matches the incoming command when its software index matches the difference between the variable's hardware index and the hardware base variable index.<br/>
        /// Additionally, for the SCP v08.0 protocol, the echo is verified to have a matching sequence number.
        /// </remarks>
        public static bool Verify(ReadVariable request, ReadVariableEcho response)
        {
            if (request == null || response == null)
            {
                return false;
            }
            // Both the software index and N must agree. Under SCPv07 both sequence numbers are 0,
            // so only the index can tell a wrong echo apart.
            return (request.IndexSW == response.IndexSW)
                && (request.SequenceNumber == response.SequenceNumber);

        }
        /// <summary>
        /// Verifies that the echo to the set variable command matches the set variable message.
        /// </summary>
        /// <param name="request">Set variable message object.</param>
        /// <param name="response">Set variable message echo object.</param>
        /// <returns></returns>
        /// <remarks>
        /// It is first considered that the echo matches the incoming command when its software index matches the difference between the variable's hardware index and the hardware base variable index.<br/>
        /// Additionally, for the SCP v08.0 protocol, the echo is verified to have a matching sequence number.
        /// </remarks>
        public static bool Verify(SetVariable request, SetVariableEcho response)
        {
            if (request == null || response == null)
            {
                return false;
            }
            // Same rule as for reading: index and sequence number must both match. Under SCPv07
            // only the index can differ.
            return (request.IndexSW == response.IndexSW)
                && (request.SequenceNumber == response.SequenceNumber);
        }
    }
}
