// Stand-in for Prime31's Etcetera Android plugin (EtceteraAndroid, EtceteraAndroidManager): local notifications go into an
// in-memory list, there is no photo album or gallery, and images are read from files with Texture2D.LoadImage.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroidManager
	{
		public static event Action<string> albumChooserSucceededEvent;
		public static event Action<string> notificationReceivedEvent;
	}

	public static class EtceteraAndroid
	{
		public class Notification
		{
			public int id;
			public long secondsFromNow;
			public string title, subtitle, tickerText, extraData;
		}

		public static readonly List<Notification> scheduledNotifications = new List<Notification>();
		static int lastId;

		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			// The notification is only listed: it is never shown, and notificationReceivedEvent is
			// never raised.
			Notification n = new Notification { id = ++lastId, secondsFromNow = secondsFromNow, title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData };
			scheduledNotifications.Add(n);
			return n.id;
		}

		public static void cancelNotification(int notificationId)
		{
			scheduledNotifications.RemoveAll(n => n.id == notificationId);
		}

		/// <summary>
		/// No chooser opens, so albumChooserSucceededEvent never fires.
		/// </summary>
		public static void promptForPictureFromAlbum(string name) { }

		public static bool saveImageToGallery(string pathToPhoto, string title) { return false; }

		public static Vector2 getImageSizeAtPath(string filePath)
		{
			Texture2D tex = textureFromFileAtPath(filePath);
			return tex == null ? Vector2.zero : new Vector2(tex.width, tex.height);
		}

		/// <summary>
		/// The image file is left unscaled.
		/// </summary>
		public static void scaleImageAtPath(string filePath, float scale) { }

		public static Texture2D textureFromFileAtPath(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return null;
			Texture2D tex = new Texture2D(2, 2);
			return tex.LoadImage(File.ReadAllBytes(filePath)) ? tex : null;
		}
	}
}
