// Stand-in for the game's server, on 127.0.0.1 at the port given as argument: GET serves the files of its own
// folder (the remote config JSON among them), POST answers with the bytes it was sent, so framed messages come
// back as sent.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GameServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), AppContext.BaseDirectory);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string root)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Answer(context, root);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string root)
        {
            byte[] body;
            if (context.Request.HttpMethod == "POST")
            {
                MemoryStream sent = new MemoryStream();
                context.Request.InputStream.CopyTo(sent);
                body = sent.ToArray();
            }
            else
            {
                string path = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (!File.Exists(path))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                body = File.ReadAllBytes(path);
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
