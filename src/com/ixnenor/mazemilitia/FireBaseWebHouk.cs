/*
 * Posts data messages directly to the Firebase Cloud Messaging HTTP send endpoint, using the
 * serverKey and senderId set on the component. The three public methods build the same JSON body,
 * addressed to one device token and carrying this user's UID and a handshake number. They differ
 * only in the spacing of the header strings and in their log text. Start also installs a
 * process-wide certificate check that applies to every HTTPS request made through
 * ServicePointManager.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System;
using torrelio.ui.mazemilitia;
using UnityEngine;
using System.Net.Security;

namespace com.ixnenor.mazemilitia
{
    public class FireBaseWebHouk : MonoBehaviour
    {
        /// <summary>
        /// Only the first Awake sets this.
        /// </summary>
        public static FireBaseWebHouk Instance;
        /// <summary>
        /// Both values are set in the Inspector and are sent as request headers on every call.
        /// </summary>
        public string serverKey;
        public string senderId;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void Start()
        {
            // ServicePointManager is global, so from Start onwards this callback applies to every
            // WebRequest HTTPS connection in the app, not only to this class.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
        }

        // Called when HTTPS client is attempting to get a remote certificate.
        // Return false if this certificate should not be used for this type of communication.
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when there are no SSL policy errors at all. Any name
            // mismatch or chain problem makes the connection fail.
            bool result = sslPolicyErrors == SslPolicyErrors.None;

            DebugHelper.Log(result);
            return result;
        }

        public void SendOnlineStatus(string token, string handshakenumber)
        {
            DebugHelper.Log("Send online Status Call....");
            //For server post ,for sending,handshakenumber to server
            WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
            tRequest.Method = "post";
            tRequest.ContentType = "application/json";

            // Json.NET serializes this object, so a token "t1" with handshake "7" gives
            // {"to":"t1","data":{"uid":<current UID>,"handshake":"7"}}.
            var objextNote = new
            {
                to = token,
                data = new { uid = UserProfileInfo.UID, handshake = handshakenumber }
            };
            string str = JsonConvert.SerializeObject(objextNote);
            Byte[] byteArray = Encoding.UTF8.GetBytes(str);
            // Headers.Add(string) splits the text at the colon into a header name and a value,
            // here Authorization and Sender.
            tRequest.Headers.Add(string.Format("Authorization: key={0}", serverKey));
            tRequest.Headers.Add(string.Format("Sender: id={0}", senderId));
            tRequest.ContentLength = byteArray.Length;
            tRequest.ContentType = "application/json";
            // These calls block. GetRequestStream and GetResponse wait on the network on the
            // calling thread, which for a MonoBehaviour is Unity's main thread. An HTTP error
            // status reaches the caller as a WebException.
            using (Stream dataStream = tRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
                using (WebResponse tResponse = tRequest.GetResponse())
                {
                    using (Stream dataStreamResponse = tResponse.GetResponseStream())
                    {
                        using (StreamReader tReader = new StreamReader(dataStreamResponse))
                        {
                            String sResponseFromServer = tReader.ReadToEnd();
                            // The whole response body is read and logged; nothing else is done
                            // with it.
                            DebugHelper.Log("Firebase SetOnlineStatus WebRequest Responce with {0}: " + sResponseFromServer);
                        }
                    }
                }
            }
        }

        public void Status(string token, string handshakenumber)
        {
            DebugHelper.Log("Send online Status Call....");
            //For server post ,for sending,handshakenumber to server
            WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
            tRequest.Method = "post";
            tRequest.ContentType = "application/json";

            var objextNote = new
            {
                to = token,
                data = new { uid = UserProfileInfo.UID, handshake = handshakenumber }
            };
            string str = JsonConvert.SerializeObject(objextNote);
            Byte[] byteArray = Encoding.UTF8.GetBytes(str);
            
            // This is the same request as SendOnlineStatus, except that the header text has no
            // space after the colon.
            tRequest.Headers.Add(string.Format("Authorization:key={0}", serverKey));
            tRequest.Headers.Add(string.Format("Sender:id={0}", senderId));

            tRequest.ContentLength = byteArray.Length;
            tRequest.ContentType = "application/json";
            using (Stream dataStream = tRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
                using (WebResponse tResponse = tRequest.GetResponse())
                {
                    using (Stream dataStreamResponse = tResponse.GetResponseStream())
                    {
                        using (StreamReader tReader = new StreamReader(dataStreamResponse))
                        {
                            String sResponseFromServer = tReader.ReadToEnd();
                            DebugHelper.Log("Firebase SetOnlineStatus WebRequest Responce without Space: " + sResponseFromServer);
                        }
                    }
                }
            }
        }

        public void sendStatus(string token, string handshakenumber)
        {
            DebugHelper.Log("Send online Status Call....");
            //For server post ,for sending,handshakenumber to server
            WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
            tRequest.Method = "post";
            tRequest.ContentType = "application/json";

            var objextNote = new
            {
                to = token,
                data = new { uid = UserProfileInfo.UID, handshake = handshakenumber }
            };
            string str = JsonConvert.SerializeObject(objextNote);
            Byte[] byteArray = Encoding.UTF8.GetBytes(str);
            // This is the same request again, with the headers built by concatenation instead of
            // string.Format.
            tRequest.Headers.Add("Authorization: key=" + serverKey);
            tRequest.Headers.Add("Sender: id=" + senderId);
            tRequest.ContentLength = byteArray.Length;
            tRequest.ContentType = "application/json";
            using (Stream dataStream = tRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
                using (WebResponse tResponse = tRequest.GetResponse())
                {
                    using (Stream dataStreamResponse = tResponse.GetResponseStream())
                    {
                        using (StreamReader tReader = new StreamReader(dataStreamResponse))
                        {
                            String sResponseFromServer = tReader.ReadToEnd();
                            DebugHelper.Log("Firebase sendStatus WebRequest Responce with {+}: " + sResponseFromServer);
                        }
                    }
                }
            }
        }
    }
}
