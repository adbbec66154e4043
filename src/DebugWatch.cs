using UnityEngine;
#if !NO_UNITY
using System.Diagnostics;
using System.Collections.Generic;

public class DebugWatch : SingletonMonoBehaviour<DebugWatch>
{
	private string _userString;
	
	[Conditional("CHEATS")]
	public void Start()
	{		
		messageList = new List<string>();
		persistantMessageList = new Dictionary<int, string>();
		
		_userString = null;		
		if ( null != _userString )
		{
			UnityEngine.Debug.Log("Found debug user string "+_userString);
		}
	}

	[Conditional("CHEATS")]
	void Update()
	{
		messageList.Clear();
	}
	
	[Conditional("CHEATS")]
	public void OnGUI()
	{
		float top = 0;
		
		for ( int k = 0; k < messageList.Count; k++ )
		{
			top += 25;			
		}
		
		
		foreach ( var pair in persistantMessageList )
		{
			top += 25;
		}
	}
	
	[Conditional("CHEATS")]
	private void DrawOutline(Rect position, string text, Color mainColor, Color outColor) 
	{
    	var outline = new GUIStyle ()
    	{
    		fontSize = 15,
			normal = { 
				textColor = outColor
			}
		};
			
        position.x--;
        GUI.Label (position, text, outline);
        position.x += 2;
        GUI.Label (position, text, outline);
        position.x--;

        position.y--;
        GUI.Label (position, text, outline);
        position.y += 2;
        GUI.Label (position, text, outline);
        position.y--;

        
        outline.normal.textColor = mainColor;

        GUI.Label (position, text, outline);
    }

	[Conditional("CHEATS")]
	public void AddWatch( string user, string message )
	{
		if ( user == _userString || string.IsNullOrEmpty(user) )
		{
			if ( frameLast != Time.frameCount )
			{
				frameLast = Time.frameCount;			
				messageList.Clear();
			}
			messageList.Add(message);
		}
	}
	
	
	[Conditional("CHEATS")]
	public void AddPersistantWatch( int uniqueID, string user, string message )
	{
		if ( user == _userString || string.IsNullOrEmpty(user) )
		{		
			if ( persistantMessageList.ContainsKey(uniqueID) )
			{
				persistantMessageList[uniqueID] = message;
			}
			else
			{
				persistantMessageList.Add(uniqueID, message);
			}
		}
	}

	[Conditional("CHEATS")]
	public void Trace( string user, string message )
	{
		if ( user == _userString || string.IsNullOrEmpty(user) )
		{					
			UnityEngine.Debug.Log(string.Format("[{0}] {1}", user, message));			
		}
	}

	[Conditional("CHEATS")]
	public static void SpawnInstance()
	{
		Instantiate(UnityEngine.Resources.Load("DebugWatch"));		
	}

	private List<string> messageList;
	private Dictionary<int,string> persistantMessageList;
	private int frameLast = -1;
}
#endif // #if !NO_UNITY
