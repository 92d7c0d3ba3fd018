// Replacement for the SmartFox client API (library): users, rooms and user variables as the client sees them.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Users, rooms and user variables carry only a few members of the real client's types, and
    /// every user variable is a string, where real ones may also be bool, int, double, object or
    /// array.
    /// </summary>
    public interface User
    {
        int Id { get; }
        string Name { get; }
        bool IsItMe { get; }
        List<UserVariable> GetVariables();
    }

    public class SFSUser : User
    {
        internal readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();
        internal bool isItMe;

        public SFSUser(int id, string name) { Id = id; Name = name; }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsItMe { get { return isItMe; } }
        public List<UserVariable> GetVariables() { return variables.Values.ToList(); }

        /// <summary>Wire form: {"id":1,"name":"u","vars":{"name":"value",...}}.</summary>
        internal void SetVariables(JsonObject vars)
        {
            if (vars == null) return;
            foreach (var kv in vars) variables[kv.Key] = new UserVariable(kv.Key, (string)kv.Value);
        }
    }

    public interface Room
    {
        int Id { get; }
        string Name { get; }
        bool IsGame { get; }
    }

    public class SFSRoom : Room
    {
        public SFSRoom(int id, string name, bool isGame) { Id = id; Name = name; IsGame = isGame; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsGame { get; private set; }
    }
}

namespace Sfs2X.Entities.Variables
{
    public class UserVariable
    {
        readonly string value;
        public UserVariable(string name, string value) { Name = name; this.value = value; }
        public string Name { get; private set; }
        public string GetStringValue() { return value; }
    }
}

namespace Sfs2X.Entities.Managers
{
    public class SFSUserManager
    {
        internal readonly Dictionary<int, User> users = new Dictionary<int, User>();
        public User GetUserById(int userId) { return users.TryGetValue(userId, out var u) ? u : null; }
    }
}
