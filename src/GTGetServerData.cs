/*
 * Downloads a URL's text synchronously through WWW, spinning until done; returns null when
 * disabled.
 */
using UnityEngine;

public class GTGetServerData{
	
	static bool m_Enabled = true;
	
	public static string LoadData(string p_url)
	{
	    if(!m_Enabled)
	    {
	      	return null;
	    }

		WWW l_www = new WWW(p_url);

		while(l_www.isDone  == false);

		return l_www.text;
	}
	
}
