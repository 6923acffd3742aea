/*
 * Builds HTTP requests to one fixed web server as Unity WWW objects, which start the request when
 * created and are returned for the caller to wait on. The variants differ in path (root, /public/,
 * or /ingame/ with the player's ticket) and in whether the URL is escaped. The JSON payload
 * variants strip tabs, line breaks, backslashes and spaces before sending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WServer {

	string m_strServerIP;
	public WServer()
	{
		m_strServerIP = "game-web.example";
	}
	
	private static WServer m_pInst = null;
    public static WServer GetInst(){
        if( m_pInst == null ) {
            m_pInst = new WServer();
        }
        return m_pInst;
    }
	
	public WWW Request(string param)
	{
		// The parameter string is appended without escaping.
		return new WWW( "http://" + m_strServerIP + "/?" + param );
	}
	
	public WWW Request(string strApi, string strData)
	{
		// Spaces are removed even inside string values, so {"n": "a b"} becomes {"n":"ab"}.
		strData = strData.Replace("\t", string.Empty);
		strData = strData.Replace("\n", string.Empty);
		strData = strData.Replace("\r", string.Empty);
		strData = strData.Replace("\\", string.Empty);
		strData = strData.Replace(" ", string.Empty);
		
		string strWww = "http://"+m_strServerIP+"/public/"+strApi+"/?p="+strData;
		
		// Uri.EscapeUriString leaves reserved characters such as &, = and # as they are.
		strWww = Uri.EscapeUriString(strWww);
		return new WWW( strWww );
	}
	
	public WWW RequestT(string strApi, string strInData)
	{
		strInData = strInData.Replace("\t", string.Empty);
		strInData = strInData.Replace("\n", string.Empty);
		strInData = strInData.Replace("\r", string.Empty);
		strInData = strInData.Replace("\\", string.Empty);
		strInData = strInData.Replace(" ", string.Empty);
		
		string strWww = "http://"+m_strServerIP+"/ingame/"+strApi+"/?ticket="+PlayerManager.GetInst().GetTicket();
		
		// A payload that is "{}" after stripping adds no p parameter. For example, "{ }" becomes
		// "{}" and is left out.
		if( strInData != "{}" ) {
			strWww += ( "&p="+strInData );
		}
		strWww = Uri.EscapeUriString(strWww);
		return new WWW( strWww );
	}
	
	/// <summary>
	/// Builds the same URL as RequestT but does not escape it.
	/// </summary>
	public WWW RequestTWithOutUrlEncoding(string strApi, string strInData)
	{
		strInData = strInData.Replace("\t", string.Empty);
		strInData = strInData.Replace("\n", string.Empty);
		strInData = strInData.Replace("\r", string.Empty);
		strInData = strInData.Replace("\\", string.Empty);
		strInData = strInData.Replace(" ", string.Empty);
		
		string strWww = "http://"+m_strServerIP+"/ingame/"+strApi+"/?ticket="+PlayerManager.GetInst().GetTicket();
		
		if( strInData != "{}" ) {
			strWww += ( "&p="+strInData );
		}
		return new WWW( strWww );
	}
	
	/// <summary>
	/// Sends each dictionary entry as a form field in a POST to the root path.
	/// </summary>
	public WWW POST(Dictionary<string, string> post)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> post_arg in post)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW("http://" + m_strServerIP + "/", form);
		
		return www;
	}
	
}
