// Stand-in for the outside MiniJSON library, which no package registry serves: only the member that
// Settings calls, handing the work on to the framework's JavaScriptSerializer.
using System.Web.Script.Serialization;

namespace MiniJSON
{
    /// <summary>
    /// Parses JSON text; an object comes back as Dictionary&lt;string, object&gt;.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return new JavaScriptSerializer().DeserializeObject(json);
        }
    }
}
