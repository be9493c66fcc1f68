/*
 * Defines a serializable exception that carries a message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace De.Torderel.DALTEVO.Framework.XLS
{
	[Serializable]
	public class XLSException : Exception
	{
		public XLSException() {}

		public XLSException(string msg) : base(msg) {}

		public XLSException(string msg, Exception ex) : base(msg, ex) {}

		/// <summary>
		/// The runtime calls this during deserialization, and the base restores the stored
		/// exception state.
		/// </summary>
		protected XLSException(SerializationInfo si, StreamingContext sc) : base(si, sc) {}
	}
}
