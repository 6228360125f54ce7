/*
 * Talks to two HTTP services for the client: an auth server that takes XML for login,
 * registration, token refresh and activation email, and a login server queried by URL for token
 * checks, sessions, trials, server addresses and linking. Each public operation stores its
 * outcome, success or mapped error, in the single slot m_lastResult instead of returning it. The
 * caller collects that outcome by polling Update, which hands it back once and clears it. Login
 * keeps the issued tokens in fields until Update sees the successful result, then copies them into
 * ClientProfile or wipes them there, depending on RememberMe and the save flag. The nested result
 * class turns web, XML and other exceptions into localized message IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Xml;

namespace KingdomsClient
{
	class BELLATIALoginClient: LoginClient
	{
		/// <summary>
		/// Applied to every request built here, so a server that does not answer within 10 seconds
		/// ends in a Timeout WebException.
		/// </summary>
		const int m_defaultRequestTimeout = 10000; //In Ms
		readonly string m_loginServerAddress;
		/// <summary>
		/// Ends with a slash, so the auth paths such as "auth/login" are appended directly.
		/// </summary>
		readonly string m_authServerAddress = "https://account.auth.example/";
		/// <summary>
		/// Absolute expiry times in Unix seconds, computed in ParseLoginResponse as now plus the
		/// server's lifetime; they sit here until Update copies them into ClientProfile.
		/// </summary>
		int m_accessTokenExpiry;
		int m_refreshTokenExpiry;
		/// <summary>
		/// Tokens from the last successful login; Update persists or ignores them.
		/// </summary>
		string m_accessToken;
		string m_refreshToken;
		/// <summary>
		/// Set on every LoginOrRegister call and read by Update; true leaves ClientProfile's stored
		/// credentials untouched after a successful login.
		/// </summary>
		bool m_disableCredentialSave;
		
		/// <summary>
		/// Single pending outcome; a new call overwrites any result Update has not yet collected,
		/// and Update sets it back to null after reading.
		/// </summary>
		LoginClient.LoginCallResult m_lastResult;
		
		public BELLATIALoginClient(string loginServer)
		{
			m_loginServerAddress = loginServer;
		}
		
		public override void Register( AccountDetails account)
		{
			// Registration always passes false for the save flag, and the Login branch in Update
			// never fires for a Register result anyway.
			LoginOrRegister(false, account, false);
		}

		public override void ResendActivationEmail(string email)
		{
			// This callback validates the remote cert based on what you know of it's trust status
			ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback( CertificatePolicy.ServerCertificateValidationCallback );
			// The email is lower-cased before it goes into the path, so addresses differing only
			// in case hit the same endpoint.
			string address = m_authServerAddress;
			address += "auth/resend_activation/" + email.ToLower();
			
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( address);
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.ContentType = "application/xml";
			webRequest.Accept = "application/xml,application/xhtml+xml";
			webRequest.UserAgent = "TWD Kingdoms Client";

			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					// The body is never read; reaching this delegate alone counts as success, with
					// the fixed value "success" as the return value.
					StreamReader input = new StreamReader( response.GetResponseStream() );
					
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult (){LastOperation = OperationType.ResendActivationEmail, Result = ReturnCode.Success, ReturnValue = "success"};
					
					input.Close();
					input.Dispose();
					
					response.Close();
				},
			
				delegate (Exception ex)
				{
					// Starts as Unknown; GetErrorMessagesFromException may refine it, for example
					// to TimeOut.
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){LastOperation = OperationType.ResendActivationEmail, Result = ReturnCode.Unknown};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;
				}
			);
		}

		/// <summary>
		/// Unlike Login, this writes the new tokens straight into ClientProfile without waiting for
		/// Update or checking RememberMe, and only the access expiry is refreshed.
		/// </summary>
		public override void RefreshToken(string refreshToken)
		{
			BELLATIALoginCallResult result = new BELLATIALoginCallResult() { LastOperation = OperationType.RefreshToken};
			// This callback validates the remote cert based on what you know of it's trust status
			ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CertificatePolicy.ServerCertificateValidationCallback);
			
			string address = m_authServerAddress;
			// The refresh token travels in the URL path as given, with no encoding.
			address += "auth/refresh/" + refreshToken;
			
			System.Net.WebRequest webRequest = System.Net.WebRequest.Create(address);
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Headers.Add("Accept: application/xml");
			webRequest.ContentType = "application/xml;charset=UTF-8";
			webRequest.Method = "GET";

			try
			{
				using (var response=webRequest.GetResponse())
				using (Stream respStream = response.GetResponseStream())
				{
					string output = HttpHelpers.DownloadContent(respStream);
					XmlDocument document = new XmlDocument();
					document.LoadXml(output);
					// SelectSingleNode with "//" finds the element at any depth, so the token
					// nodes need not be direct children of the root.
					XmlNode tokenNode = document.SelectSingleNode("//access_token");
					XmlNode refreshTokenNode = document.SelectSingleNode("//refresh_token");
					XmlNode accessExpiryNode = document.SelectSingleNode("//expires_in");
					
					// If any of the three nodes is missing, no exception is raised and Result is
					// not set to Success, so the stored result carries no error message.
					if (tokenNode!=null && refreshTokenNode!=null && accessExpiryNode!=null)
					{
						string newToken = tokenNode.InnerText.Trim();
						// The parameter is reused to hold the rotated refresh token returned by
						// the server.
						refreshToken = refreshTokenNode.InnerText.Trim();
						// A non-numeric expires_in throws FormatException, which the catch below
						// maps to the unknown-error message. Example: expires_in 3600 read at Unix
						// time 1000 gives 4600.
						int exp = int.Parse(accessExpiryNode.InnerText.Trim());
						exp += GetUnixTime();
						ClientProfile.AuthRefreshToken = refreshToken;
						ClientProfile.AuthUserToken = newToken;
						ClientProfile.AuthAccessTokenExpiry = exp;
						
						result.RawOutputValue = output;
						result.Result = ReturnCode.Success;
						result.ReturnValue = newToken;
					}
				}
			}
			catch (Exception ex)
			{
				result.GetErrorMessagesFromException(ex);
			}

			// Set outside the try so both the success and the failure paths leave exactly one
			// result for Update.
			m_lastResult = result;
		}


		
		public override void Login(AccountDetails account, bool disableCredentialSave = false)
		{
			LoginOrRegister(true, account, disableCredentialSave);
		}
		
		public override void Validate(string token, string session="")
		{
			// Token and session are appended unencoded; the session parameter is added only when
			// non-empty.
			string url = "http://" + m_loginServerAddress + "/v2/?login.c&order=validatetoken" + "&version=" + 117 + "&token=" + token;
			if (!string.IsNullOrEmpty(session))
			{
				url += "&session=" + session;
			}
			
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create(url);
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			

			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );
					
					// The whole raw body becomes ReturnValue; no parsing happens here, so the
					// caller interprets the server's reply.
					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.Validate, ReturnValue = fullText};
					
					input.Close();
					input.Dispose();
					
					response.Close();
				},

				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.Validate};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;
				}
			);
		}

		public override void RefreshSession(string session)
		{
			// The session is placed in the query as given.
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( "http://" + m_loginServerAddress + "/v2/?login.c&order=refreshsession&session=" + session + "&version=" + 117);
			
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			
			
			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );
					
					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.RefreshSession, ReturnValue = fullText};
					
					input.Close();
					input.Dispose();
					
					response.Close();
				},

				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.RefreshSession};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;
				}
			);
		}

		public override void StartTrial()
		{
			// Needs no input: the username in the query is the fixed value "trial".
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( "http://" + m_loginServerAddress + "/v2/?login.c&order=registernewtrial&version="+117.ToString()+"&username=trial");
			
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			
			
			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );

					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.StartTrial, ReturnValue = fullText};

					input.Close();
					input.Dispose();
					
					response.Close();
				},
				
				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.StartTrial};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;					
				}
			);
		}

		public override void ContinueTrial(string token)
		{
			// The user name comes from ClientProfile.TrialUserName, not from the token argument.
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( "http://" + m_loginServerAddress + "/v2/?login.c&order=continuetrial"+"&version="+117+"&username="+ClientProfile.TrialUserName+"&order=continuetrial");

			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";


			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );

					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.ContinueTrial,ReturnValue = fullText};

					input.Close();
					input.Dispose();
					
					response.Close();
				},
				
				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.ContinueTrial};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;					
				}
			);
		}

		public override void GetBattleServerAddress( string session )
		{
			// The query takes its session from Client.ClientSettings.SessionID, not from the
			// session argument.
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( "http://" + m_loginServerAddress + "/v2/?request.c&order=getbattlebox&session=" + Client.ClientSettings.SessionID);
			
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			
			
			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );

					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.GetBattleServerAddress, ReturnValue = fullText};

					input.Close();
					input.Dispose();
					
					response.Close();
				},
				
				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.GetBattleServerAddress};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;					
				}
			);
		}

		public override void GetRealmServerAddress(string session)
		{
			// Like GetBattleServerAddress, this reads the session from
			// Client.ClientSettings.SessionID and returns the raw body for the caller to parse.
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( "http://" + m_loginServerAddress + "/v2/?request.c&order=getrealmbox&session=" + Client.ClientSettings.SessionID);
			
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			
			
			BELLATIAHelpers.WithHttpResponseDo(webRequest,
				delegate (HttpWebResponse response)
				{
					StreamReader input = new StreamReader( response.GetResponseStream() );

					string fullText = input.ReadToEnd();
					m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Success, LastOperation = OperationType.GetRealmServerAddress, ReturnValue = fullText};

					input.Close();
					input.Dispose();
					
					response.Close();
				},
				
				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){Result = ReturnCode.Unknown, LastOperation = OperationType.GetRealmServerAddress};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;					
				}
			);
		}
		
		/// <summary>
		/// Polling entry point: returns null while nothing is pending, otherwise the stored result
		/// exactly once.
		/// </summary>
		public override LoginClient.LoginCallResult Update()
		{
			LoginClient.LoginCallResult result = null;

			if (m_lastResult!=null)
			{
				// Credentials are touched only for a successful Login whose call did not disable
				// saving; every other operation passes straight through.
				if (m_lastResult.LastOperation == LoginClient.OperationType.Login && m_lastResult.Result == LoginClient.ReturnCode.Success && !m_disableCredentialSave)
				{
					// RememberMe chooses between persisting the fresh tokens and actively clearing
					// any previously stored ones, so unticking it also removes old credentials.
					if (ClientProfile.RememberMe)
					{
						ClientProfile.AuthRefreshToken = m_refreshToken;
						ClientProfile.AuthUserToken = m_accessToken;
						ClientProfile.AuthAccessTokenExpiry = m_accessTokenExpiry;
						ClientProfile.AuthRefreshTokenExpiry = m_refreshTokenExpiry;											
					}
					else
					{
						ClientProfile.AuthRefreshToken = string.Empty;
						ClientProfile.AuthUserToken = string.Empty;
						ClientProfile.AuthAccessTokenExpiry = 0;
						ClientProfile.AuthRefreshTokenExpiry = 0;
					}
				}
				
				result = m_lastResult;
				// Clearing the slot keeps the next poll from reporting the same result, or saving
				// the same tokens, a second time.
				m_lastResult = null;
			}
			
			return result;
		}
		
		#region Utility functions
		public override void Link( string session, string token, string guid )
		{
			// Token and guid are optional; each is appended only when non-empty, so a call with
			// just a session sends only the session.
			string url = "http://" + m_loginServerAddress + "/v2/?order=link&session=" + session;
						
			if ( !string.IsNullOrEmpty( token ) )
			{
				url += "&token="+ token;
			}
			
			if ( !string.IsNullOrEmpty( guid ) )
			{
				url += "&guid=" + guid;
			}
			
			HttpWebRequest webRequest = (HttpWebRequest)System.Net.WebRequest.Create( url );
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
			webRequest.UserAgent = "TWD Kingdoms Client";
			
			BELLATIAHelpers.WithHttpResponseDo(webRequest,
					delegate (HttpWebResponse response)
					{
						StreamReader input = new StreamReader(response.GetResponseStream());
						
						// Only the first line of the body is kept, unlike the other calls, which
						// read to the end.
						string fullText = input.ReadLine();
						
						m_lastResult = new BELLATIALoginClient.BELLATIALoginCallResult(){LastOperation = OperationType.Link, Result = ReturnCode.Success, ReturnValue = fullText};
						
						input.Close();
						input.Dispose();
						
						response.Close();
					},
				
					delegate (Exception ex)
					{
						BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){LastOperation = OperationType.Link, Result = ReturnCode.Unknown};
						errorResult.GetErrorMessagesFromException(ex);
						m_lastResult = errorResult;
					}
				);
		}

		
		/// <summary>
		/// Makes a value safe to place between XML tags in the request body. Most values are
		/// wrapped in CDATA. A value containing "]]&gt;" would end that section early, so it is
		/// entity-escaped instead. Example: "a&lt;b" becomes "&lt;![CDATA[a&lt;b]]&gt;", and
		/// "x]]&gt;y" becomes "x]]&amp;gt;y". A null value is treated as empty.
		/// </summary>
		private string EscapeXmlValues(string value)
		{
			if(value == null)
				value = string.Empty;
			
			if(!value.Contains("]]>"))
			{
				// if the xml contains ]]> all hell breaks loose
				// because cdata terminates prematurely... the whole document fails to parse
				return "<![CDATA[" + value + "]]>";
			}
			
			//fallback on good ol' xml escaping
			string newValue = value.Replace("&", "&amp;");
			newValue = newValue.Replace("\"", "&quot;");
			newValue = newValue.Replace("\'", "&apos;");
			newValue = newValue.Replace("<", "&lt;");
			newValue = newValue.Replace(">", "&gt;");
			
			return newValue;
		}
		
		private void LoginOrRegister(bool login, AccountDetails account, bool disableCredentialSave)
		{
			m_disableCredentialSave = disableCredentialSave;
			// This callback validates the remote cert based on what you know of it's trust status
			ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback( CertificatePolicy.ServerCertificateValidationCallback );
			string address = m_authServerAddress;
			
			if(login)
				address += "auth/login";
			else
				address += "auth/register";
			
			// Only email and password go through EscapeXmlValues; AcceptsMarketing and Source are
			// concatenated with their plain string form.
			string loginXmlString = "<request>\r\n\t\t\t<email>"+EscapeXmlValues(account.Email)+"</email>\r\n\t\t\t<password>"+EscapeXmlValues(account.Password)+"</password>\r\n\t\t\t<accepts_marketing>"+account.AcceptsMarketing+"</accepts_marketing>\r\n\t\t\t<source>"+account.Source+"</source>\r\n\t\t</request>";
			
			// ContentLength must be the UTF-8 byte count, not the character count; a non-ASCII
			// character such as "é" takes two bytes.
			byte[] loginXmlByteArray = Encoding.UTF8.GetBytes( loginXmlString );
			
			System.Net.WebRequest webRequest = System.Net.WebRequest.Create(address);
			webRequest.Timeout = m_defaultRequestTimeout;
			webRequest.ContentType = "application/xml;charset=UTF-8";
			webRequest.Method = "POST";
			webRequest.ContentLength = loginXmlByteArray.Length;
			((HttpWebRequest)webRequest).Accept = "application/xml";
			
			// Two stages. The upload delegate writes the body and then asks for the response. Each
			// stage has its own error delegate, so a failure while sending and a failure while
			// receiving both become a Login or Register error result.
			BELLATIAHelpers.WithHttpResponseDoUpload(webRequest,
				delegate (Stream stream)
				{
					stream.Write(loginXmlByteArray, 0, loginXmlByteArray.Length);
					// The request stream is closed before the response is requested so the posted
					// body is complete.
					stream.Close();
					stream.Dispose();
					BELLATIAHelpers.WithHttpResponseDo(webRequest,
						delegate (HttpWebResponse response)
						{
							if (login)
							{
								ParseLoginResponse(response);
							}
							else
							{
								ParseRegistrationResponse(response);
							}

						},

						delegate (Exception ex)
						{
							// The login flag picks the operation type, so Update and callers can
							// tell a failed login from a failed registration.
							BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){LastOperation = login ? OperationType.Login : OperationType.Register, Result = ReturnCode.Unknown};
							errorResult.GetErrorMessagesFromException(ex);
							m_lastResult = errorResult;
						}
					);

				},

				delegate (Exception ex)
				{
					BELLATIALoginClient.BELLATIALoginCallResult errorResult = new BELLATIALoginClient.BELLATIALoginCallResult(){LastOperation = login ? OperationType.Login : OperationType.Register, Result = ReturnCode.Unknown};
					errorResult.GetErrorMessagesFromException(ex);
					m_lastResult = errorResult;
				}
			);				
		}
		
		/// <summary>
		/// Seconds since the Unix epoch in UTC, truncated to int; used as the base for turning
		/// relative expires_in values into absolute times.
		/// </summary>
		private static int GetUnixTime()
		{
			DateTime t = DateTime.UtcNow;
			// Built without a DateTimeKind, it is subtracted from a UTC time purely by tick count,
			// which yields the epoch offset.
			DateTime epoc = new DateTime(1970,1,1);
			TimeSpan span = t.Subtract(epoc);
			return (int)span.TotalSeconds;
		}
		
		/// <summary>
		/// Parses a successful login body into the token fields and the result. Tokens go only to
		/// fields here; Update decides later whether they reach ClientProfile.
		/// </summary>
		private void ParseLoginResponse(HttpWebResponse response)
		{
			BELLATIALoginCallResult result = new BELLATIALoginCallResult(){LastOperation = OperationType.Login};
			try
			{
				using (var respStream = response.GetResponseStream())
				{
					string output = new StreamReader(respStream).ReadToEnd();
					XmlDocument document = new XmlDocument();
					document.LoadXml(output);
					
					XmlNode tokenNode = document.SelectSingleNode("//access_token");
					XmlNode refreshTokenNode = document.SelectSingleNode("//refresh_token");
					XmlNode accessExpiryNode = document.SelectSingleNode("//expires_in_access");
					XmlNode refreshExpiryNode = document.SelectSingleNode("//expires_in_refresh");

					// All four nodes are required; missing any one is turned into an XmlException
					// so it takes the same error path as malformed XML.
					if(tokenNode!=null && refreshTokenNode!=null && accessExpiryNode!=null && refreshExpiryNode!=null)
					{
						m_accessToken = tokenNode.InnerText.Trim();
						m_refreshToken = refreshTokenNode.InnerText.Trim();
						
						// One timestamp is used for both expiries so they share the same base.
						// Example: lifetimes 3600 and 86400 at time 1000 give 4600 and 87400.
						int now = GetUnixTime();
						m_accessTokenExpiry = now + int.Parse(accessExpiryNode.InnerText.Trim());
						m_refreshTokenExpiry = now + int.Parse(refreshExpiryNode.InnerText.Trim());
						
						result.Result = ReturnCode.Success;
						result.ReturnValue = m_accessToken;
						result.RawOutputValue = output;
					}
					else
					{
						// This message matches neither prefix in GetErrorMessageFromXmlException,
						// so the result ends as Unknown with no specific message ID.
						throw new XmlException("Some of the required nodes (access_token, refresh_token, expires_in_access, expires_in_refresh) were not found");
					}
				}

			}
			catch(Exception ex)
			{
				result.GetErrorMessagesFromException(ex);
			}

			m_lastResult = result;
		}
		
		/// <summary>
		/// Registration succeeds only when the body contains a user_id element; its trimmed text
		/// becomes the ReturnValue.
		/// </summary>
		private void ParseRegistrationResponse(HttpWebResponse response)
		{
			BELLATIALoginCallResult result = new BELLATIALoginCallResult(){LastOperation = OperationType.Register};
			try
			{
				using (var respStream = response.GetResponseStream())
				{
					string output = new StreamReader(respStream).ReadToEnd();
					XmlDocument document = new XmlDocument();
					document.LoadXml(output);
					var userIdNode = document.SelectSingleNode("//user_id");
					if (userIdNode!=null)
					{
						string accountId = userIdNode.InnerText.Trim();
						
						result.Result = ReturnCode.Success;
						result.ReturnValue = accountId;
						result.RawOutputValue = output;
					}
					else
					{
						throw new XmlException("Node user_id not found");
					}
				}

			}
			catch(Exception ex)
			{
				result.GetErrorMessagesFromException(ex);
			}
			
			m_lastResult = result;
		}
		#endregion

		public class BELLATIALoginCallResult : LoginClient.LoginCallResult
		{
			public BELLATIALoginCallResult() : base() { }
			
			/// <summary>
			/// Dispatches on the exception type: WebException and XmlException get specific
			/// handling, and anything else, such as a FormatException from int.Parse, becomes
			/// Unknown.
			/// </summary>
			public void GetErrorMessagesFromException(Exception ex)
			{
				WebException wex = ex as WebException;
				if (wex != null)
				{
					GetErrorMessageFromWebException(wex);
					return;
				}

				XmlException xmlex = ex as XmlException;
				if (xmlex != null)
				{
					GetErrorMessageFromXmlException(xmlex);
					return;
				}

				Result = ReturnCode.Unknown;
				// Replaces the whole message list rather than appending, so earlier IDs on this
				// result are discarded.
				m_localizedErrorStrings = new List<LocalizedStringID>() {LocalizedStringID.Login_Message_UnknownError};
			}

			void GetErrorMessageFromXmlException(XmlException xmlex)
			{
				Result = ReturnCode.Unknown;
				// Matching is done on the exception's message text, so only messages beginning
				// with these two phrases add an ID; any other XML error leaves Result Unknown with
				// no message.
				if (xmlex.Message.StartsWith("Document element did not appear"))
				{
					AddErrorID(LocalizedStringID.Login_Message_Resp_EmptyXmlDocument);
				}
				else if (xmlex.Message.StartsWith("unexpected end of file"))
				{
					AddErrorID(LocalizedStringID.Login_Message_Resp_InvalidXmlDocument);
				}
			}

			void GetErrorMessageFromWebException(WebException wex)
			{
				Result = ReturnCode.Unknown;
				// Only Timeout changes the code to TimeOut; protocol and connection failures stay
				// Unknown and differ only by their message IDs.
				if (wex.Status == WebExceptionStatus.Timeout)
				{
					AddErrorID(LocalizedStringID.Login_Message_Timeout);
					Result = ReturnCode.TimeOut;
				}
				else if(wex.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse response = wex.Response as HttpWebResponse;
					// A protocol error without an HTTP response adds no message at all.
					if (response!=null)
					{
						List<string> errorMessages = GetExtendedErrorResponseFromWebException(response);
						foreach (string error in errorMessages)
						{
							try
							{
								// Server error codes map to message IDs by name,
								// case-insensitively. Example: the code "xyz" becomes member
								// "Login_Message_Resp_xyz" if the enum has one. Otherwise
								// Enum.Parse throws and the catch below applies.
								LocalizedStringID errorId = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), "Login_Message_Resp_" + error, true);
								AddErrorID(errorId);
							}
							catch
							{
								switch (error)
								{
									// "wrong_state" gets its own message; any other unmatched code
									// falls back to the generic unknown-error message, one entry
									// per code.
									case "wrong_state":
										AddErrorID(LocalizedStringID.ACCOUNT_ALREADY_VERIFIED);
										break;
									default:
										AddErrorID(LocalizedStringID.Login_Message_UnknownError);
										break;
								}
							}
						}
					}
				}
				else
				{
					// Any other status, such as a failed name lookup or a refused connection, is
					// reported as a connectivity problem.
					AddErrorID(LocalizedStringID.OFFLINE_CHECK_CONNECTION);
				}
			}
			
			/// <summary>
			/// Pulls error codes out of an error response body. Any element named "errors" arms a
			/// flag, and the next text node, reached directly or through further elements, is taken
			/// as a code. An end tag, whitespace node or any other non-element node clears the flag
			/// first. An empty body yields an empty list.
			/// </summary>
			static List<string> GetExtendedErrorResponseFromWebException(HttpWebResponse response)
			{
				List<string> errorMessages = new List<string>();
				using (Stream stream = response.GetResponseStream())
				{
					string xmlString = HttpHelpers.DownloadContent(stream);
					if (!string.IsNullOrEmpty(xmlString))
					{
						try
						{
							StringReader stringReader = new StringReader(xmlString);
							XmlTextReader reader = new XmlTextReader(stringReader);
							
							bool isError = false;
							while (reader.Read())
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string elementName = reader.Name;
									if (elementName == "errors")
									{
										// Other elements neither set nor clear the flag, so in
										// "<errors><error>bad</error></errors>" the text "bad" is
										// still captured.
										isError = true;
									}
								}
								else if (reader.NodeType == XmlNodeType.Text && isError)
								{
									errorMessages.Add(reader.Value.Trim());
									isError = false;
								}
								else
								{
									isError = false;
								}
							}
						}
						catch (XmlException)
						{
							// Non-XML bodies are kept whole as a single code; codes collected
							// before the parse failed stay in the list too.
							errorMessages.Add(xmlString);
						}
						catch (Exception)
						{
						}
					}
				}
				
				return errorMessages;
			}
		}
		
	}
}
