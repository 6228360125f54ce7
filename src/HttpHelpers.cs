/*
 * Helpers for web requests: unwrapping a request callback result, percent-encoding, reading a
 * whole response stream into text with byte order mark detection, and a certificate validation
 * callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

public static class HttpHelpers
{
	/// <summary>
	/// Turns a callback result back into control flow: an exception passed in is rethrown, a string
	/// is returned, and null or any other type throws.
	/// </summary>
	public static string ParseWebRequestCallbackObject(object response)
	{
		if (response == null)
			throw new NullReferenceException("Parameter response is null");

		WebException webException = (response as WebException);
		if (webException != null)
		{
			throw webException;
		}
		
		Exception exception = (response as Exception);
		if (exception != null)
		{		
			throw exception;
		}
		
		string data = (response as string);
		if (data == null)
		{
			throw new Exception( "Unable to cast response object to string" );
		}

		return data;
	}

	/// <summary>
	/// Every character outside the unreserved set becomes percent escapes of its UTF-8 bytes in
	/// hex, so "a b" gives "a%20b".
	/// </summary>
	public static string UrlEncode( string data )
	{
		StringBuilder builder = new StringBuilder();
		const string unCodedValues = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~"; // http://msdn.microsoft.com/en-us/library/system.uri.escapedatastring.aspx

		foreach( byte b in Encoding.UTF8.GetBytes( data ) )
		{
			// Casting a byte to char means bytes of 0x80 and above never match the allowed set, so
			// every byte of a multi-byte character is escaped, e.g. "é" becomes "%C3%A9".
			char c = (char)b;
			if( unCodedValues.IndexOf(c) != -1 )
			{
				builder.Append( c );
			}
			else
			{
				// Each UTF-8 byte produces exactly two hex digits.
				builder.Append( '%' + (string.Format("{0:X2}", (int)b)) );
			}
		}

		return builder.ToString();
	}

	public static string DownloadContent( Stream stream )
	{
		// The buffer starts at 256 KB and doubles whenever it is full.
		const int bufferLength = 256 * 1024;
		byte[] readBuffer = new byte[bufferLength];
		int readCount = 0;

		for( ; /* no condition */ ; )
		{
			if( readCount == readBuffer.Length )
				Array.Resize( ref readBuffer, readBuffer.Length * 2 );

			// Reads into the free tail of the buffer; a zero or negative count marks the end of
			// the stream.
			int blockCount = stream.Read( readBuffer, readCount, readBuffer.Length - readCount );
			if( blockCount <= 0 )
				break;

			readCount += blockCount;
		}

		if( readCount == 0 )
			return string.Empty;

		byte[] data = new byte[readCount];
		Buffer.BlockCopy( readBuffer, 0, data, 0, readCount );

		// simple byte mark detection
		if( readCount > 3 )
		{
			// UTF-32 marks are tested before UTF-16 ones because the little-endian UTF-32 mark FF
			// FE 00 00 also starts with the UTF-16 mark FF FE.
			if( data[0] == 0x00 && data[1] == 0x00 && data[2] == 0xfe && data[3] == 0xff )
			{
				return new UTF32Encoding( true, true ).GetString( data );
			}

			if( data[0] == 0xff && data[1] == 0xfe && data[2] == 0x00 && data[3] == 0x00 )
			{
				return Encoding.UTF32.GetString( data );
			}
			
			if( data[0] == 0xfe && data[1] == 0xff )
			{
				return Encoding.BigEndianUnicode.GetString( data );
			}

			if( data[0] == 0xff && data[1] == 0xfe )
			{
				return Encoding.Unicode.GetString( data );
			}
		}

		return Encoding.UTF8.GetString( data );
	}

	/// <summary>
	/// Validates server certificates; certificates with policy errors are reported and rejected.
	/// </summary>
	public static bool AcceptAllServerCertificates( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
	{
		if( sslPolicyErrors != SslPolicyErrors.None )
			ShowCertificateError( sslPolicyErrors );

		// Any policy error, a name mismatch alone included, makes the callback reject the
		// certificate.
		return sslPolicyErrors == SslPolicyErrors.None;
	}

	public static void ShowCertificateError( SslPolicyErrors error )
	{
		string certificateErrorText;
		
		switch( error )
		{
		case SslPolicyErrors.RemoteCertificateNameMismatch:
			certificateErrorText = "CERT_E_CN_NO_MATCH 0x800B010F";
			break;
			
		case SslPolicyErrors.RemoteCertificateChainErrors:
			certificateErrorText = "CERT_E_CHAINING 0x800B010A";
			break;
			
		case SslPolicyErrors.RemoteCertificateNotAvailable:
			certificateErrorText = "CERT_E_NA";
			break;
			
		default:
			certificateErrorText = "CERT_E_UNKNOWN";
			break;
		}
	}
}
