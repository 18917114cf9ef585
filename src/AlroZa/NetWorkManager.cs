/*
 * Sends framed binary messages to one server URL over HTTP POST and feeds replies into a shared
 * MessageBuffer that Lua polls. Init must run first: it creates the buffer, installs the HTTPS
 * certificate check and stores the URL. SendMessage builds a frame, adds the session header once
 * SetSessionID has given one, and starts the request on its own thread. The reply is moved to
 * Unity's main thread, where an error goes to the Lua handler from InitErrorHandler and a body is
 * decoded into messages read through HasBufferedMessage and GetBufferedMessage.
 */
using System;
using System.Threading;
using UnityEngine;
using XLua;

namespace AlroZa
{
    [LuaCallCSharp]
    public class NetworkManager : AlroZa.Manager<NetworkManager>
    {
        private static string serverURL = string.Empty;
        private static string sessionID = string.Empty;
        private static MessageBuffer messsageBuffer;
        
        private static LuaFunction errorHandler;
        
        //hotfix temp
        private static Thread thread;
        private static System.Net.Security.RemoteCertificateValidationCallback iu;
        private static Action<HTTPResponse> iw;
        
        /// <summary>
        /// 初始化HTTP请求
        /// </summary>
        /// <param name="serverURL">URL</param>
        public static void Init(string serverURL)
        {
            messsageBuffer = new MessageBuffer();
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                RemoteCertificateValidationCallback;
            NetworkManager.serverURL = serverURL;
            GameLog.Log("##############"+NetworkManager.serverURL, "NetworkManager", null);
            
        }

        /// <summary>
        /// Rejects a certificate with a name mismatch or no certificate at all. For other policy
        /// errors, each chain status other than RevocationStatusUnknown rebuilds the chain with
        /// online revocation checks over the whole chain, a one-minute fetch timeout and unknown
        /// revocation ignored, and the first failed build rejects. With no errors, or only
        /// unknown-revocation statuses, it accepts.
        /// </summary>
        public static bool RemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch | System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)) != 0) {
                return false;
            }
            if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None) {
                for(int i=0; i<chain.ChainStatus.Length; i++) {
                    if(chain.ChainStatus[i].Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown) {
                        continue;
                    }
                    chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan (0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreEndRevocationUnknown
                        | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown
                        | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreRootRevocationUnknown;
 
                    bool chainIsValid = chain.Build ((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                    if (!chainIsValid) {
                        isOk = false;
                        break;
                    }
                }
            }
            return isOk;
        }
        
        /// <summary>
        /// ErrorCallBack calls this handler without a null check, so it must be set before any
        /// request can fail.
        /// </summary>
        public static void InitErrorHandler(LuaFunction erroHandler)
        {
            errorHandler = erroHandler;
        }

        /// <summary>
        /// 设置会话ID（服务器生成）
        /// </summary>
        /// <param name="sessionID"></param>
        public static void SetSessionID(string sessionID)
        {
            GameLog.Log( "== sessionID set ==", "NetworkManager", null);
            NetworkManager.sessionID = sessionID;
        }

        /// <summary>
        /// The request is returned unstarted. Its callback acts only when a Lua callback is given,
        /// calling it on the main thread and then decoding the same body into the message buffer
        /// without looking at Error.
        /// </summary>
        public static HTTPRequest CreateHTTPRequest(string url, string method, LuaFunction callback)
        {
            HTTPRequest httpRequest = new HTTPRequest(url, method, 5000, (response) =>
            {
                if (callback != null)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        callback.Call(response);
                        byte[] receiveBytes = response.GetResponseBytes();
                        messsageBuffer.DecodeMsg(receiveBytes);
                    });
                }
            });
            return httpRequest;
        }

        public static void SendMessage(int type, byte[] payload)
        {
            // The length counts the four header bytes, as DecodeMsg expects, so a 10-byte payload
            // gives 14; it must fit a short, so payloads above 32763 bytes do not fit.
            int length = payload.Length + 4;
            ByteBuffer buffer=new ByteBuffer(length);
            buffer.PutShort((short)length);
            buffer.PutShort((short)type);
            buffer.Put(payload);
            // Position goes back to 0 so Get copies the frame from its first byte.
            buffer.SetPosition(0);

            byte[] content = new byte[length];
            buffer.Get(content);
            
            HTTPRequest req = new HTTPRequest(serverURL, "POST", 5000, (response) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // A failed request only reaches the Lua error handler and no bytes are
                    // decoded.
                    if (response.Error != null)
                    {
                        Instance.ErrorCallBack();
                        return;
                    }
                    byte[] receiveBytes = response.GetResponseBytes();
                    messsageBuffer.DecodeMsg(receiveBytes);
                });
            });
            
            if (!string.IsNullOrEmpty(sessionID))
            {
                req.AddHeader("sessionID", sessionID);
            }
            
            req.SetPostBytes(content);
            
            
            
            // Each message gets its own thread, so replies may be decoded in a different order
            // from the sends.
            Thread t=new Thread(req.Start);
            t.Start();
        }

        public static bool HasBufferedMessage()
        {
            return messsageBuffer.HasBufferedMessage();
        }

        public static Message GetBufferedMessage()
        {
            return messsageBuffer.GetBufferedMessage();
        }
        
        public void ErrorCallBack()
        {
            errorHandler.Call();
        }
    }
}
