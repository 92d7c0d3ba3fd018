// Replacement for the SmartFox client API (library): the requests the client sends, each one wire message.
using System.Text.Json.Nodes;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    /// <summary>
    /// Only login, logout and extension requests exist, and each turns itself into one JSON line
    /// rather than the real client's binary protocol message.
    /// </summary>
    public interface IRequest
    {
        JsonObject ToMessage();
    }

    public class LoginRequest : IRequest
    {
        readonly string userName, password, zoneName;
        readonly ISFSObject parameters;

        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            this.userName = userName; this.password = password; this.zoneName = zoneName; this.parameters = parameters;
        }

        public JsonObject ToMessage()
        {
            return new JsonObject { ["op"] = "login", ["zone"] = zoneName, ["user"] = userName, ["pass"] = password,
                ["params"] = (parameters ?? new SFSObject()).ToJson() };
        }
    }

    public class LogoutRequest : IRequest
    {
        public JsonObject ToMessage() { return new JsonObject { ["op"] = "logout" }; }
    }

    public class ExtensionRequest : IRequest
    {
        readonly string extCmd;
        readonly ISFSObject parameters;
        readonly Room room;

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
        {
            this.extCmd = extCmd; this.parameters = parameters; this.room = room;
        }

        public JsonObject ToMessage()
        {
            return new JsonObject { ["op"] = "ext", ["cmd"] = extCmd, ["room"] = room == null ? -1 : room.Id,
                ["params"] = (parameters ?? new SFSObject()).ToJson() };
        }
    }
}
