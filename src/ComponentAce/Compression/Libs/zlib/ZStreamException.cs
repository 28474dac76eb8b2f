/*
 * An IOException subtype with an optional message, so existing IOException handlers also catch it.
 */
using System;
using System.IO;
namespace ComponentAce.Compression.Libs.zlib
{
	public class ZStreamException : System.IO.IOException
	{
		public ZStreamException()
			: base()
		{
		}
		public ZStreamException(System.String s)
			: base(s)
		{
		}
	}
}
