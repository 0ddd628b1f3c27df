/*
 * Shows each incoming Message as a centered text block that lasts four seconds. Messages are
 * queued under a lock when the pump delivers them, and each update turns the queue into text
 * blocks, drops old or excess entries and fades the ones in their last second.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Model;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View
{


	class NotificationBox : StackPanel
	{
		class Entry
		{
			public UIControl messageControl;
			public TimeSpan received;
			
		}

		private readonly List<Entry> entries = new List<Entry>();
		private readonly List<Message> newMessages = new List<Message>(); 

		public NotificationBox(UserActionPump pump)
		{
			HorizontalAlignment = HorizontalAlignment.Center;
			VerticalAlignment = VerticalAlignment.Top;
			Margin = new Vector4(0, 20, 0, 0);

			pump.AddSink<Message>(OnNotification);
		}

		private void OnNotification(Message obj)
		{
			// Adding and draining take the same lock, so a message is never lost between the loop
			// and Clear.
			lock (newMessages)
			{
				newMessages.Add(obj);
			}
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			base.OnUpdate(gameTime);

			lock (newMessages)
			{
				foreach (var message in newMessages)
					CreateNotifyMessage(message, gameTime);
				newMessages.Clear();
			}

			// && binds tighter than ||, so the oldest entry goes when it is four seconds old or
			// when more than two remain; a third message evicts the first at once.
			while (entries.Count > 0 && gameTime.TotalGameTime - entries[0].received >= TimeSpan.FromSeconds(4) ||
			       entries.Count > 2)
			{
				VisualChildren.Remove(entries[0].messageControl);
				entries.RemoveAt(0);
			}

			// Entries are in arrival order, so the loop stops at the first one younger than three
			// seconds.
			for (int i = 0; i < entries.Count && (gameTime.TotalGameTime - entries[i].received).TotalSeconds > 3; i++)
			{
				// Opacity falls from 1 at three seconds to 0 at four; at 3.5 seconds it is 0.5.
				entries[i].messageControl.Opacity = (float) (4 - (gameTime.TotalGameTime - entries[i].received).TotalSeconds);
			}
		}

		private void CreateNotifyMessage(Message message, GameTime gameTime)
		{
			var text = new TextBlock
				{
					Style = "Notification",
					DrawDropShadow = true,
					Text = message.Text,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Top,
				};
			VisualChildren.Add(text);
			Entry entry = new Entry();
			entry.messageControl = text;
			entry.received = gameTime.TotalGameTime;
			entries.Add(entry);
		}
	}
}
