/*
 * Keeps one websocket connection to the controller alive on a background thread, reconnecting with
 * a growing delay until Close is called. Each connection is opened and sent a registration
 * envelope. A send loop and a receive loop then serve it, sharing one CancellationTokenSource, so
 * whichever loop stops first cancels the other and the attempt ends. Outgoing messages wait in
 * _outbox, filled by Add, and are removed only after a successful send. Incoming envelopes are
 * routed by type name to CommandHandler, which parses aug commands for the AugManager, and the
 * first InitialAugsCommand completes the promise given to ConnectToAgent.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using TinyJson;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Com.Solleto;
using Exception = System.Exception;

namespace ZalviTro.Com
{
	class AgentCom
	{
		private WebsocketClient _connection;
		/// <summary>
		/// Completed at most once: with true after the first InitialAugsCommand, or with an
		/// exception on a 403 or 400 connection error. It is nulled after either, so later
		/// connections never touch it.
		/// </summary>
		private TaskCompletionSource<object> _initialConnectionPromise;
		private bool _printOnInitialConnection;

		private readonly CommandHandler _commandHandler;
		private readonly Backoff _backoff;
		private readonly Queue _outbox;

		/// <summary>
		/// Set only while a connection's send and receive loops run; Close cancels it to end the
		/// current connection.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		private bool _shuttingDown = false;

		private readonly String _agentUrl;
		private readonly String _proxy;
		private readonly String _token;

		protected string _agentId;
		private readonly Information _info;

		private Thread _thread;
		private readonly RookLogger _logger;

		private Output output;

		public AgentCom(Output output, String agentHost, int agentPort, String proxy, String token, Dictionary<string, string> labels, List<string> tags, bool debug, bool printOnInitialConnection, CommandHandler commandHandler)
		{
			_logger = RookLogger.Instance();
			_token = token;
			_agentUrl = BuildAgentUri(agentHost, agentPort);

			if (!proxy.Equals("") && !proxy.Contains("://"))
			{
				proxy = "http://" + proxy;
			}
			_proxy = proxy;

			// The id is created before Information.Collect so the same value reaches the output
			// and the registration info.
			ResetId();
			output.setAgentId(_agentId);
			this.output = output;
			
			_info = Information.Collect(debug);
			_info.agentId = _agentId;
			_info.labels = labels;
			_info.tags = tags;

			_printOnInitialConnection = printOnInitialConnection;

			_commandHandler = commandHandler;
			_backoff = new Backoff();
			_outbox = new Queue();
		}

		public void ConnectToAgent(TaskCompletionSource<object> promise)
		{
			_initialConnectionPromise = promise;

			// As a background thread it does not keep the process alive on exit; the promise is
			// stored before the thread starts, so the thread sees it.
			_thread = new Thread(() => CommunicatorThread())
			{
				IsBackground = true,
				Name = "ZalviTro::AgentCom"
			};
			_thread.Start();
		}

		public virtual void Add(IMessage message)
		{
			_outbox.Add(new EnvelopeWrapper(message));
		}

		public virtual void Add(EnvelopeWrapperBase envelopeWrapper)
		{
			_outbox.Add(envelopeWrapper);
		}

		public bool isQueueFull()
		{
			return this._outbox.isFull();
		}

		public async Task<bool> Flush(TimeSpan timeout)
		{
			return await _outbox.Flush(timeout);
		}

		private static string BuildAgentUri(string agentHost, int agentPort)
		{
			agentHost = (agentHost == null || agentHost.Contains("://")) ? agentHost : "ws://" + agentHost;
			return $"{agentHost}:{agentPort}/v1";
		}

		private void ResetId()
		{
			_agentId = Guid.NewGuid().ToString().Replace("-", "");
		}

		private async Task SendLoop(CancellationTokenSource cancellation)
		{
			try
			{
				while (_connection.IsConnected() && !cancellation.IsCancellationRequested)
				{
					// Peek waits, cancellably, for the oldest queued item without removing it, so
					// an item leaves the queue only once its send has completed.
					byte[] envelopeBuffer = (await _outbox.Peek(cancellation.Token)).GetEnvelopeBuffer();
					try
					{
						await _connection.Send(envelopeBuffer, cancellation.Token);
						_outbox.RemoveFirst();
					}
					catch
					{
						// On a failed or cancelled send the item is not removed: Release is called
						// instead of RemoveFirst, and the rethrown error ends this loop.
						_outbox.Release();
						throw;
					}
				}
			}
			catch (Exception e)
			{
				RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "SendLoop error: " + e, e);
			}
			finally
			{
				// Cancelling the shared source also signals the receive loop, so Task.WhenAll in
				// runCommunicationLoopOnce can finish.
				cancellation.Cancel();
			}
		}

		private async Task ReceiveLoop(CancellationTokenSource cancellation)
		{
			try
			{
				while (_connection.IsConnected() && !cancellation.IsCancellationRequested)
				{
					byte[] message = await _connection.Read(cancellation.Token);
					Envelope envelope = Envelope.Parser.ParseFrom(message);

					// The descriptor name is the text after the last dot of the type URL, so a URL
					// ending in "pkg.AddAugCommand" yields "AddAugCommand".
					string[] typeUrlParts = Regex.Split(envelope.Msg.TypeUrl, "\\.");
					string messageDescriptorName = typeUrlParts[typeUrlParts.Length - 1];
					_commandHandler.DispatchMessage(messageDescriptorName, envelope.Msg);
					// Dispatch runs first, so the initial augs are applied before whoever awaits
					// the promise resumes.
					if (messageDescriptorName == "InitialAugsCommand")
					{
						_initialConnectionPromise?.TrySetResult(true);
						_initialConnectionPromise = null;
						_logger.Debug("Finished initialization");
					}
				}
			}
			catch (Exception e)
			{
				RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "ReceiveLoop error: " + e, e);
			}
			finally
			{
				cancellation.Cancel();
			}
		}

		private void CommunicatorThread()
		{
			while (!_shuttingDown)
			{
				try
				{
					// Blocks this dedicated thread on one connection attempt plus its backoff;
					// errors arrive wrapped in AggregateException and are logged so the loop goes
					// on.
					runCommunicationLoopOnce().Wait();
				}
				catch (Exception e)
				{
					RookLogger.SafeLog(RookLogger.Verbosity.ERROR, "Communication loop uncaught error: " + e, e);
				}
			}
		}

		private async Task runCommunicationLoopOnce()
		{
			try
			{
				try
				{
					await OpenNewConnection();
					// Connect time is recorded only after connecting and registering succeed; a
					// failed attempt leaves it unset, so Backoff keeps growing the delay.
					_backoff.afterConnect();

					_cancellationTokenSource = new CancellationTokenSource();
					await Task.WhenAll(new[] { SendLoop(_cancellationTokenSource), ReceiveLoop(_cancellationTokenSource) });
					_cancellationTokenSource = null;
				}
				catch (Exception e)
				{
					// Status codes are found by searching the exception text, including one level
					// of inner exception. This only affects the promise while it is still pending;
					// the thread keeps retrying either way.
					if (e.Message.Contains("403") || (e.InnerException != null && e.InnerException.Message.Contains("403")))
					{
						_initialConnectionPromise?.TrySetException(new ZalviTro.Exceptions.RookInvalidToken(_token));
						_initialConnectionPromise = null;
					}
					if (e.Message.Contains("400") || (e.InnerException != null && e.InnerException.Message.Contains("400")))
					{
						_initialConnectionPromise?.TrySetException(new ZalviTro.Exceptions.RookWebSocketError(400));
						_initialConnectionPromise = null;
					}
					_logger.Error("Failed to connect to controller: {0}", e.Message);
				}
			}
			finally
			{
				_logger.Warning("Disconnected");
				// Runs after every attempt, failed or not, so even a clean disconnect waits before
				// reconnecting.
				await _backoff.AfterDisconnect();
			}
		}

		private async Task OpenNewConnection()
		{
			_connection?.Dispose();
			_logger.Info("Connecting to {0}", _agentUrl);
			_connection = new WebsocketClient(_agentUrl, _proxy, _token);
			await _connection.Connect();
			if (_printOnInitialConnection)
			{
				_printOnInitialConnection = false;
				Utils.QuietPrint($"[Solleto] Successfully connected to controller.");
				_logger.Debug("[Solleto] Agent ID is " + _agentId);
			}
			_logger.Info("Connected successfully");

			// Registration is sent directly, not through _outbox, so it is the first message on
			// each new connection.
			output.setAgentComInitialized();
			await _connection.Send(GetRegistrationMessage(), CancellationToken.None);
		}

		private byte[] GetRegistrationMessage()
		{
			AgentInformation agentInformation = Information.PackAgentInfo(_info);
			NewAgentMessage message = new NewAgentMessage
			{
				AgentInfo = agentInformation
			};
			return EnvelopeWrapperBase.CreateEnvelope(message);
		}

		public void Close()
		{
			// Join returns only after the current pass, including its backoff delay, has finished.
			_shuttingDown = true;
			_cancellationTokenSource?.Cancel();
			_thread?.Join();
			_thread = null;
		}
	}

	/// <summary>
	/// The reconnect delay starts at AgentComConfiguration_BACK_OFF, doubles after each disconnect
	/// up to AgentCom_MAX_SLEEP, and returns to the start value once a connection lasted longer
	/// than AgentCom_RESET_BACKOFF_TIMEOUT. For example, with a 1 s start and a 60 s cap, repeated
	/// failures wait 1, 2, 4, 8, 16, 32, 60, 60 s.
	/// </summary>
	public class Backoff
	{
		private DateTime? _connectTime;
		private TimeSpan _nextBackoff;

		public Backoff()
		{
			_connectTime = null;
			ResetBackoff();
		}

		public void afterConnect()
		{
			_connectTime = DateTime.Now;
		}
		
		public async Task AfterDisconnect()
		{
			if (_connectTime != null)
			{
				DateTime now = DateTime.Now;
				// If no connection succeeded since the last call, _connectTime is null and no
				// reset can happen.
				if (now > (_connectTime + Consts.AgentCom_RESET_BACKOFF_TIMEOUT))
				{
					ResetBackoff();
				}
			}
			_connectTime = null;
			RookLogger.Instance().Debug($"Backing off {_nextBackoff.TotalSeconds} seconds");
			await Task.Delay(_nextBackoff);
			// Doubling happens after the wait, so the new value applies to the next disconnect.
			_nextBackoff = TimeSpan.FromTicks(_nextBackoff.Ticks * 2);
			if (_nextBackoff > Consts.AgentCom_MAX_SLEEP)
			{
				_nextBackoff = Consts.AgentCom_MAX_SLEEP;
			}
		}

		private void ResetBackoff()
		{
			_nextBackoff = Consts.AgentComConfiguration_BACK_OFF;
		}
	}

	/// <summary>
	/// Called from the receive loop; each handler catches and logs its own errors, so a bad command
	/// does not end the connection.
	/// </summary>
	class CommandHandler
	{
		private readonly AugManager augManager;

		public CommandHandler(AugManager augManager)
		{
			this.augManager = augManager;
		}

		public void DispatchMessage(string messageDescriptorName, Any message)
		{
			switch (messageDescriptorName)
			{
				case "InitialAugsCommand":
					InitialAugsCommandHandler(message);
					break;
				case "RemoveAugCommand":
					RemoveAugCommandHandler(message);
					break;
				case "AddAugCommand":
					AddAugCommandHandler(message);
					break;
				default:
					RookLogger.Instance().Info("Received unknown command: " + messageDescriptorName);
					break;
			}
		}

		private void InitialAugsCommandHandler(Any any)
		{
			try
			{
				Dictionary<string, Dictionary<string, object>> augsByID = new Dictionary<string, Dictionary<string, object>>();
				InitialAugsCommand message = InitialAugsCommand.Parser.ParseFrom(any.Value);
				// The SDK configuration is applied before the augs are parsed, so it takes effect
				// even if an aug below is rejected.
				Configuration.UpdateConfig(message.SdkConfiguration);
				foreach (string augJson in message.Augs)
				{
					Dictionary<string, object> augConfiguration = augJson.FromJson<Dictionary<string, object>>();
					// A missing "id", a non-string id or a repeated id makes this loop throw; the
					// whole command is then logged as failed and InitializeAugs is not called.
					if (!augConfiguration.TryGetValue("id", out object idObject))
					{
						throw new ZalviTro.Exceptions.RookAugInvalidKey("id", augJson);
					}
					augsByID.Add((string)idObject, augConfiguration);
				}

				augManager.InitializeAugs(augsByID);
			}
			catch (Exception e)
			{
				RookLogger.Instance().Error("Failed to parse initial augs", e);
			}
		}

		private void RemoveAugCommandHandler(Any any)
		{
			try
			{
				RemoveAugCommand message = RemoveAugCommand.Parser.ParseFrom(any.Value);
				augManager.RemoveAug(message.AugId);
			}
			catch (Exception e)
			{
				RookLogger.Instance().Error("Failed to create message", e);
			}
		}

		private void AddAugCommandHandler(Any any)
		{
			try
			{
				AddAugCommand message = AddAugCommand.Parser.ParseFrom(any.Value);
				augManager.AddAug(message.AugJson.FromJson<Dictionary<string, object>>());
			}
			catch (Exception e)
			{
				RookLogger.Instance().Error("Failed to create message", e);
			}
		}
	}
}
