/*
 * Runs a background loop that receives one status message per new pipe server and passes start and
 * update messages to the caller's callback through Progress, which runs it on the context current
 * when Start was called. Hello messages keep the loop going; a null message, any other message
 * kind, or an exception ends it by cancelling its own token source. Stop cancels the static token
 * source, which the loop checks only between messages, so a receive already waiting finishes
 * first.
 */
using MelsaRa.DiskImage.Shared.Logic.Communication;
using MelsaRa.DiskImage.Shared.Logic.Communication.Pipe;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelsaRa.DiskImage.TrayApp.Logic
{
	internal class Server
	{
		private readonly object ProcessingLock = new object();
		public async void Start(Action<StatusMessage> updateProgress)
		{
			Log?.Info("Starting server");
			// The token source is static, so a second Start replaces it and Stop then reaches only
			// the newest loop.
			CancellationTokenSource = new CancellationTokenSource();
			var progress = new Progress<StatusMessage>(progressState =>
			{
				updateProgress(progressState);
			});
			await Task.Run(() =>
			{
				DoProcessing(progress, CancellationTokenSource);
			});
		}

		private void DoProcessing(IProgress<StatusMessage> progress, CancellationTokenSource cancellationToken)
		{

			try
			{
				ReceiveAndProcessMessages(progress, cancellationToken);
			}
			catch (Exception ex)
			{
				Log?.Error("DoProcessing failed with exception: " + ex.Message, ex);
				// The exception is logged and rethrown out of the awaited task, so it surfaces
				// through the async void Start.
				throw;
			}
		}

		private static CancellationTokenSource? CancellationTokenSource;

		public static void Stop()
		{
			Log?.Info("Stopping server");
			CancellationTokenSource?.Cancel();
		}

		private void ReceiveAndProcessMessages(IProgress<StatusMessage> progress, CancellationTokenSource cancellationToken)
		{
			while (true)
			{
				if (cancellationToken.IsCancellationRequested)
					break;
				lock (ProcessingLock)
				{
					bool result = _ReceiveAndProcessMessages(progress);
					if (result == false)
					{
						// Cancelling here makes the next loop check exit, so a single bad or
						// unknown message stops the server.
						cancellationToken.Cancel();
					}
				}
			}
		}

		private bool _ReceiveAndProcessMessages(IProgress<StatusMessage> progress)
		{
			try
			{
				Log?.Debug("Waiting for message");
				// A new pipe server is created and disposed for each message, so each client
				// connection carries exactly one message.
				using var pipeServer = new PipeServer();
				StatusMessage? receivedMessage = pipeServer.ReceiveMessage();
				Log?.Debug("Message received");
				if (receivedMessage != null)
				{
					// Start and update messages go to the callback, hello only keeps the loop
					// alive; anything else returns false and stops the server.
					bool isContinue = receivedMessage.IsStart
									  || receivedMessage.IsUpdate
									  || receivedMessage.IsHello;
					if (isContinue)
					{
						if (receivedMessage.IsStart || receivedMessage.IsUpdate)
						{
							progress.Report(receivedMessage);
						}
						else if (receivedMessage.IsHello)
						{
							Log?.Debug("Hello from client");
						}
					}
					return isContinue;
				}

				return false;
			}
			catch (Exception ex)
			{
				Log?.Error("_ReceiveAndProcessMessages failed");
				Log?.Error(ex);
				return false;
			}
		}
	}
}
