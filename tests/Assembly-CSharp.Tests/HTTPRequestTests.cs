/*
 * Checks HTTPRequest against a local HttpListener. A signed request's answer reaches the callback
 * through the request's coroutine, and a failed connection reaches it as an ERROR text.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HTTPRequestTests
{
	[Fact]
	public void SignedRequestCompletesByItsCoroutine()
	{
		GameWorld.Fresh();
		// Binding port 0 lets the system pick a free port; the probe is stopped so the
		// HttpListener can take that port.
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(address);
		listener.Start();
		string posted = null;
		Task serve = Task.Run(delegate
		{
			HttpListenerContext context = listener.GetContext();
			posted = new StreamReader(context.Request.InputStream).ReadToEnd();
			byte[] answer = Encoding.UTF8.GetBytes("{\"response\":{\"state\":\"0\"}}");
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		});
		HTTPRequest.urlApi = address + "api.php";
		string got = null;
		HTTPRequest request = new GameObject("request").AddComponent<HTTPRequest>();
		Dictionary<string, string> fields = new Dictionary<string, string>();
		fields.Add("a", "1");

		Assert.True(request.Request("m", fields, delegate(string text) { got = text; }));
		Assert.True(EngineHost.RunUntil(delegate { return got != null; }, 10));
		serve.Wait();
		listener.Stop();

		Assert.Equal("{\"response\":{\"state\":\"0\"}}", got);
		// The expected sig is the lowercase hex MD5 of this string plus secretKey, with a=1,
		// format=JSON, method=m and v=1.0 in key order.
		string sig = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("1a=1format=JSONmethod=mv=1.0" + HTTPRequest.secretKey))).ToLowerInvariant();
		Assert.Contains("sig=" + sig, posted);
		Assert.Contains("api_id=1", posted);
	}

	[Fact]
	public void TransportErrorReachesTheCallbackAsError()
	{
		GameWorld.Fresh();
		// The test expects nothing to answer on port 1, so the transport fails.
		HTTPRequest.urlApi = "http://127.0.0.1:1/api.php";
		string got = null;
		HTTPRequest request = new GameObject("request").AddComponent<HTTPRequest>();

		request.Request("getNews", null, delegate(string text) { got = text; });
		EngineHost.RunUntil(delegate { return got != null; }, 10);

		Assert.StartsWith("ERROR: ", got);
	}
}
