// Small working replacement for the obs-websocket-dotnet client library, which the package
// registry here does not serve. It speaks the obs-websocket 4.x protocol (what OBS answers on
// port 4444) over a WebSocket, with only the members that 002_OBSPlugin calls.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBSWebsocketDotNet
{
	public class OBSWebsocket
	{
		private ClientWebSocket _socket;
		private bool _authenticated;
		private int _messageId;

		public event EventHandler Connected;
		public event EventHandler Disconnected;

		/// <summary>
		/// How long to wait for the connection and for each answer.
		/// </summary>
		public TimeSpan WSTimeout { get; set; } = TimeSpan.FromSeconds(10);

		/// <summary>
		/// True while the socket is open and, where OBS asks for it, authenticated.
		/// </summary>
		public bool IsConnected
		{
			get { return _socket != null && _socket.State == WebSocketState.Open && _authenticated; }
		}

		/// <summary>
		/// Connects and authenticates. A refused connection, a time-out or a failed authentication
		/// leave IsConnected false and throw nothing.
		/// </summary>
		public void Connect(string url, string password)
		{
			Close();
			try
			{
				_socket = new ClientWebSocket();
				using (CancellationTokenSource cts = new CancellationTokenSource(WSTimeout))
				{
					_socket.ConnectAsync(new Uri(url), cts.Token).GetAwaiter().GetResult();
				}
				JObject auth = Request(new JObject { ["request-type"] = "GetAuthRequired" });
				if ((bool?)auth["authRequired"] == true)
				{
					string secret = Hash(password + (string)auth["salt"]);
					Request(new JObject { ["request-type"] = "Authenticate", ["auth"] = Hash(secret + (string)auth["challenge"]) });
				}
				_authenticated = true;
			}
			catch (Exception)
			{
				Close();
				return;
			}
			Connected?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Switches OBS to the named scene. Throws when not connected, on a time-out, or with the
		/// error that OBS answers.
		/// </summary>
		public void SetCurrentScene(string sceneName)
		{
			try
			{
				if (!IsConnected) throw new InvalidOperationException("Not connected to OBS");
				Request(new JObject { ["request-type"] = "SetCurrentScene", ["scene-name"] = sceneName });
			}
			finally
			{
				if (_socket != null && _socket.State != WebSocketState.Open)
				{
					Close();
					Disconnected?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		private void Close()
		{
			_authenticated = false;
			if (_socket != null)
			{
				_socket.Dispose();
				_socket = null;
			}
		}

		/// <summary>
		/// Sends a request and returns the answer that carries its message-id; event messages that
		/// come in between are skipped.
		/// </summary>
		private JObject Request(JObject request)
		{
			string id = (++_messageId).ToString();
			request["message-id"] = id;
			byte[] data = Encoding.UTF8.GetBytes(request.ToString(Formatting.None));
			using (CancellationTokenSource cts = new CancellationTokenSource(WSTimeout))
			{
				_socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, cts.Token).GetAwaiter().GetResult();
				while (true)
				{
					JObject answer = JObject.Parse(Receive(cts.Token));
					if ((string)answer["message-id"] != id) continue;
					if ((string)answer["status"] == "error") throw new Exception((string)answer["error"]);
					return answer;
				}
			}
		}

		private string Receive(CancellationToken token)
		{
			byte[] buffer = new byte[4096];
			using (MemoryStream message = new MemoryStream())
			{
				WebSocketReceiveResult result;
				do
				{
					result = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), token).GetAwaiter().GetResult();
					if (result.MessageType == WebSocketMessageType.Close) throw new WebSocketException("OBS closed the connection");
					message.Write(buffer, 0, result.Count);
				}
				while (!result.EndOfMessage);
				return Encoding.UTF8.GetString(message.ToArray());
			}
		}

		/// <summary>
		/// Base64 of the SHA-256 of the text as UTF-8, as obs-websocket 4.x authentication uses.
		/// </summary>
		private static string Hash(string text)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
			}
		}
	}
}
