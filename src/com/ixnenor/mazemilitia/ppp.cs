/*
 * Plain classes that mirror the JSON of a Graph request for the current user's apprequests field,
 * so Json.NET can deserialize it into RootObject. FBAppRequestDelete and FBAppRequestReader both
 * parse into these types. The lowercase property names are what match the JSON keys during
 * deserialization.
 */
namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// Inside this namespace the name Application refers to this class, so code here has to write
    /// UnityEngine.Application to reach Unity's class.
    /// </summary>
    public class Application
    {
        public string category { get; set; }
        public string link { get; set; }
        public string name { get; set; }
        public string id { get; set; }
    }


    public class From
    {
        public string name { get; set; }
        public string id { get; set; }
    }

    public class To
    {
        public string name { get; set; }
        public string id { get; set; }
    }

    public class Datum
    {
        public Application application { get; set; }
        public string created_time { get; set; }
        public From from { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Holds the free-form string sent with the request. FBRequest.RequestFriend sends the room
        /// name and game type separated by a comma.
        /// </summary>
        public string data { get; set; }
        public To to { get; set; }
        /// <summary>
        /// The request id, which FBAppRequestDelete uses as the Graph path to delete.
        /// </summary>
        public string id { get; set; }
    }

    public class Cursors
    {
        public string before { get; set; }
        public string after { get; set; }
    }

    public class Paging
    {
        public Cursors cursors { get; set; }
    }

    public class Apprequests
    {
        public System.Collections.Generic.List<Datum> data { get; set; }
        public Paging paging { get; set; }
    }

    public class RootObject
    {
        /// <summary>
        /// Stays null when the response has no apprequests field, and both readers check for that.
        /// </summary>
        public Apprequests apprequests { get; set; }
        public string id { get; set; }
    }
}
