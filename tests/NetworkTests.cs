/*
 * Tests of message framing in MessageBuffer and of NetworkManager's HTTP traffic. The frames carry
 * a two-byte total length and a two-byte type before the payload. The NetworkManager tests send to
 * a local test server, which returns what it was sent, and wait across frames until messages are
 * buffered. AnswerOnce swaps in a one-request listener, which lets a test see the sessionID header
 * and choose the response status.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using AlroZa;
using UnityEngine;
using Xunit;

public class MessageBufferTests
{
    /// <summary>
    /// Builds a frame of big-endian total length, including the 4 header bytes, then big-endian
    /// type and body. For Frame(300, "there") the length is 9, giving bytes 0, 9, 1, 44 and then
    /// the text.
    /// </summary>
    private static byte[] Frame(int type, string payload)
    {
        byte[] body = Encoding.UTF8.GetBytes(payload);
        byte[] frame = new byte[body.Length + 4];
        frame[0] = (byte)(frame.Length >> 8);
        frame[1] = (byte)frame.Length;
        frame[2] = (byte)(type >> 8);
        frame[3] = (byte)type;
        body.CopyTo(frame, 4);
        return frame;
    }

    [Fact]
    public void DecodeMsgGivesEveryFramedMessageOfTheBuffer()
    {
        Scene.New();
        MessageBuffer buffer = new MessageBuffer();
        byte[] first = Frame(7, "hi");
        byte[] second = Frame(300, "there");
        byte[] both = new byte[first.Length + second.Length];
        first.CopyTo(both, 0);
        second.CopyTo(both, first.Length);
        buffer.DecodeMsg(both);

        Message one = buffer.GetBufferedMessage();
        Assert.Equal(7, one.Type);
        Assert.Equal("hi", Encoding.UTF8.GetString(one.Payload));
        Message two = buffer.GetBufferedMessage();
        Assert.Equal(300, two.Type);
        Assert.Equal(9, two.Length);
        Assert.Equal("there", Encoding.UTF8.GetString(two.Payload));
        Assert.False(buffer.HasBufferedMessage());
    }

    [Fact]
    public void AShortFrameIsKeptUntilItsRestArrivesAndAZeroLengthIsSkipped()
    {
        Scene.New();
        MessageBuffer buffer = new MessageBuffer();
        Queue queue = new Queue();
        ByteBuffer bytes = new ByteBuffer(64);
        byte[] cut = Frame(7, "hello");
        // Only 6 of the 9 bytes arrive, so no message is queued and the bytes wait in the
        // ByteBuffer. The last 3 bytes complete the frame.
        buffer.DecodeMsg(cut, 6, queue, bytes);
        Assert.Empty(queue);
        Assert.Equal(6, bytes.Position());
        buffer.DecodeMsg(new byte[] { cut[6], cut[7], cut[8] }, 3, queue, bytes);
        Assert.Equal("hello", Encoding.UTF8.GetString(((Message)queue.Dequeue()).Payload));

        // A frame whose length field is zero yields no message.
        buffer.DecodeMsg(new byte[] { 0, 0, 0, 0 }, 4, queue, bytes);
        Assert.Empty(queue);
        Assert.Equal(7, buffer.RecognizeMsgType(cut));
        Assert.Equal(-1, buffer.RecognizeMsgLen(new byte[2]));
    }
}

public class NetworkManagerTests
{
    public NetworkManagerTests()
    {
        // A fresh scene for each test, with a UnityMainThreadDispatcher and NetworkManager aimed
        // at the test server.
        Scene.New();
        new GameObject("Dispatcher").AddComponent<UnityMainThreadDispatcher>();
        NetworkManager.Init(Scene.Server());
    }

    [Fact]
    public void SentMessagesComeBackFromTheServerInOrder()
    {
        // The server answers with the same type and payload, buffered once the response arrives.
        NetworkManager.SendMessage(7, Encoding.UTF8.GetBytes("hi"));
        Scene.Until(NetworkManager.HasBufferedMessage);
        Message message = NetworkManager.GetBufferedMessage();
        Assert.Equal(7, message.Type);
        Assert.Equal("hi", Encoding.UTF8.GetString(message.Payload));

        // Type 2 is sent while type 1 is still buffered, and the messages are still read back in
        // send order, 1 before 2.
        NetworkManager.SendMessage(1, Encoding.UTF8.GetBytes("a"));
        Scene.Until(NetworkManager.HasBufferedMessage);
        NetworkManager.SendMessage(2, Encoding.UTF8.GetBytes("b"));
        Thread.Sleep(300);
        Scene.Frames(2);
        Assert.Equal(1, NetworkManager.GetBufferedMessage().Type);
        Scene.Until(NetworkManager.HasBufferedMessage);
        Assert.Equal(2, NetworkManager.GetBufferedMessage().Type);
    }

    [Fact]
    public void HTTPRequestFromLuaHandsTheResponseToTheLuaFunction()
    {
        Scene.Lua();
        // The Lua callback gets the response when the request completes. The test polls the
        // globals it sets, and StatusCode arrives as a Lua integer.
        Scene.Run("CS.AlroZa.NetworkManager.CreateHTTPRequest('" + Scene.Server() + "config.json', 'GET', function(r) status = r.StatusCode text = r:GetResponseText() end):Start()");
        Scene.Until(() => Scene.Run("return status")[0] != null);
        Assert.Equal(200L, Scene.Run("return status")[0]);
        Assert.Contains("userLabel", (string)Scene.Run("return text")[0]);
    }

    private string seenSessionID;

    /// <summary>
    /// Points NetworkManager at a server for one request, which notes its sessionID header and answers with the
    /// given status and the bytes it was sent.
    /// </summary>
    private HttpListener AnswerOnce(int status)
    {
        // The listener thread serves exactly one request: it records the sessionID header, sets
        // the given status and echoes the request body.
        int port = Scene.FreePort();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            HttpListenerContext context = listener.GetContext();
            seenSessionID = context.Request.Headers["sessionID"];
            context.Response.StatusCode = status;
            context.Request.InputStream.CopyTo(context.Response.OutputStream);
            context.Response.Close();
        }).Start();
        NetworkManager.Init("http://127.0.0.1:" + port + "/");
        return listener;
    }

    [Fact]
    public void TheSessionIDHeaderGoesWithTheRequestsAfterSetSessionID()
    {
        HttpListener listener = AnswerOnce(200);
        NetworkManager.SetSessionID("abc");
        NetworkManager.SendMessage(1, new byte[0]);
        Scene.Until(NetworkManager.HasBufferedMessage);
        listener.Stop();
        // The session ID is static, so it is cleared before other tests run.
        NetworkManager.SetSessionID(string.Empty);
        Assert.Equal("abc", seenSessionID);
    }

    [Fact]
    public void AResponseGivesItsTextBytesAndSavesToStreamingAssets()
    {
        HTTPResponse response = new HTTPResponse(Encoding.UTF8.GetBytes("saved"));
        Assert.Equal("saved", response.GetResponseText());
        Assert.Equal(5, response.GetResponseBytes().Length);
        response.SaveResponseToFile("answer.txt");
        Assert.Equal("saved", System.IO.File.ReadAllText(Application.streamingAssetsPath + "/answer.txt"));
        // A response built without bytes has null text.
        Assert.Null(new HTTPResponse().GetResponseText());
    }

    [Fact]
    public void AFailedSendReachesTheLuaErrorHandlerAndNothingIsDecoded()
    {
        Scene.Lua();
        Scene.Run("failed = 0 CS.AlroZa.NetworkManager.InitErrorHandler(function() failed = failed + 1 end)");
        // Nothing listens on a fresh free port, so the send fails and the Lua handler runs once.
        NetworkManager.Init("http://127.0.0.1:" + Scene.FreePort() + "/");
        NetworkManager.SendMessage(7, Encoding.UTF8.GetBytes("lost"));
        Scene.Until(() => (long)Scene.Run("return failed")[0] == 1);

        // A 503 answer also counts as a failure: the handler runs a second time, nothing is
        // buffered and no exception reaches the log.
        HttpListener listener = AnswerOnce(503);
        NetworkManager.SendMessage(7, Encoding.UTF8.GetBytes("busy"));
        Scene.Until(() => (long)Scene.Run("return failed")[0] == 2);
        listener.Stop();
        Assert.False(NetworkManager.HasBufferedMessage());
        Assert.DoesNotContain("Exception", Scene.Log.ToString());
    }
}
