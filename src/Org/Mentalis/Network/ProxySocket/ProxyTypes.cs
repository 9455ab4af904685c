namespace Org.Mentalis.Network.ProxySocket
{
	using System;

	#region HandShakeComplete Delegate
	/// <summary>
	/// Delegate HandShakeComplete
	/// </summary>
	internal delegate void HandShakeComplete(Exception error);
	#endregion

	/// <summary>
	/// ProxyTypes enumeration.  Indicates the possible proxy types.
	/// </summary>
	internal enum ProxyTypes
	{
		/// <summary>
		/// Indicates no proxy is being used.
		/// </summary>
		None,
		/// <summary>
		/// Indicates a SOCKS4 proxy is being used.
		/// </summary>
		Socks4,
		/// <summary>
		/// Indicates a SOCKS5 proxy is being used.
		/// </summary>
		Socks5,
	}
}
