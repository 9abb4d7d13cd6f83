/*
 * Turns an HTTP response into an error code for a command, and maps JSON text onto typed objects
 * with LitJson. NwSCWebParse.Parse checks the response's numeric result: on success the raw bytes
 * go to the command's own Parse, and on any other code the code and body text go to the command's
 * ParseAsError; whichever error the command returns is passed back. ToObject gives callers typed
 * results, with Result and the Data structs as ready-made mapping targets.
 */
using System;

using Circle.Common.SCWeb;
using LitJson;

namespace Circle.Common.SCWeb
{
    public abstract class NwSCWebParseBase
    {
        public abstract NetworkSCWebError Parse(NwSCWebCmdBase cmd, HttpSCWebResponse response);
		
		#region ToObject T-generics Implementation
		
		/// <summary>
		/// The base conversions do nothing and return default(T); a subclass overrides them to do
		/// the decoding.
		/// </summary>
		public virtual T ToObject<T>(string text){ return default(T); }
		
		public virtual T ToObject<T>(byte[] bytes){ return default(T); }
		
		#endregion ToObject T-generics Implementation		
		
		#region Result & Data Internal Class
		
		/// <summary>
		/// LitJson fills public fields by name, so this wraps a JSON object whose payload sits
		/// under a single data key.
		/// </summary>
		public class Result<T>{ public T data; }
		
		/// <summary>
		/// Positional holders whose fields are named _00 to _08, for one up to nine type
		/// parameters.
		/// </summary>
		public struct Data<_T00>{ public _T00 _00; }
		
		public struct Data<_T00, _T01>{ public _T00 _00; public _T01 _01; }
		
		public struct Data<_T00, _T01, _T02>{ public _T00 _00; public _T01 _01; public _T02 _02; }
		
		public struct Data<_T00, _T01, _T02, _T03>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; }
		
		public struct Data<_T00, _T01, _T02, _T03, _T04>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; public _T04 _04; }
		
		public struct Data<_T00, _T01, _T02, _T03, _T04, _T05>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; public _T04 _04; public _T05 _05; }

		public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; public _T04 _04; public _T05 _05; public _T06 _06; }
		
		public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06, _T07>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; public _T04 _04; public _T05 _05; public _T06 _06; public _T07 _07; }
		
		public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06, _T07, _T08>{ public _T00 _00; public _T01 _01; public _T02 _02; public _T03 _03; public _T04 _04; public _T05 _05; public _T06 _06; public _T07 _07; public _T08 _08; }
		
		#endregion Result & Data Internal Class
    }
	
	#region NwSCWebParse
	
	public class NwSCWebParse : NwSCWebParseBase
    {
        public override NetworkSCWebError Parse(NwSCWebCmdBase cmd, HttpSCWebResponse response)
        {
            VELBEVEX.Network.NwLogger.WriteLog("---- Json.Parse...", false);

            NetworkSCWebError errorCode = NetworkSCWebError.NoError;

            // Result is an int, so the enum is cast for the compare; only an exact match counts as
            // success.
            if (response.Result == (int)NetworkSCWebError.NoError)
            {
                errorCode = cmd.Parse(response.Bytes);
            }
            else
            {
                errorCode = cmd.ParseAsError(response.Result, response.Text);
            }

            return errorCode;
        }
		
		#region ToObject T-generics Implementation
		
		public override T ToObject<T>(string text)
		{
			T resultObject = default(T);
			try
			{
				// Any mapping failure, such as malformed JSON or a type mismatch, is logged and
				// swallowed. The caller then gets default(T), which is null for reference types,
				// and must check for it.
				resultObject = JsonMapper.ToObject<T>(text);
			}
			catch(Exception ex)
			{
				VELBEVEX.Network.NwLogger.WriteLog("Exception: ToObject()" + ex.ToString(), false);
			}
			return resultObject;
		}
		
		#endregion ToObject T-generics Implementation	
    }
	
	#endregion NwSCWebParse
}
