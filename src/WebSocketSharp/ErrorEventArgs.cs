using System;

namespace WebSocketSharp {
	/// <summary>
	/// Represents the event data for the <see cref="WebSocket.OnError"/> event.
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		#region Internal Constructors

		/// <summary>
		/// Set once here; Message cannot be changed afterwards.
		/// </summary>
		internal ErrorEventArgs (string message)
		{
			Message = message;
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Gets the error message.
		/// </summary>
		/// <value>
		/// <para>
		/// A <see cref="string"/> that represents the error message.
		/// </para>
		/// <para>
		/// <see langword="null"/> is never set.
		/// </para>
		/// </value>
		public string Message { get; private set; }

		#endregion
	}
}
