/*
 * Searches for a game server through either the Unity master server or a LAN broadcast helper on
 * the same GameObject, tracking progress in searchStatus and a text log. In master-server mode,
 * FixedUpdate polls the host list until a host appears or scanTime runs out. In LAN mode, the
 * helper calls back JoinServer or ServerNotFound. A found server's IP and world name go into
 * Globals.NetworkData.
 */
using UnityEngine;
using System;

[System.Serializable]
public enum SearchStatus { STOPPED, SEARCHING, GAME_FOUND, GAME_NOT_FOUND };

[System.Serializable]
public class SearchGameScript : MonoBehaviour
{
	/// <summary>
	/// Seconds a master-server search may stay empty before it is reported as not found.
	/// </summary>
	public float scanTime = 15.0f;
	public SearchStatus searchStatus = SearchStatus.STOPPED;
	
	private MainMenu mainMenu;
	private string worldName = "telrera";
	private LANBroadcastService lanManager;
	private string message = string.Empty;
	private HostData[] hostData;
	private float startScanTime;
	
	public virtual void Start()
	{
		mainMenu = (MainMenu)GetComponent(typeof(MainMenu));
		lanManager = (LANBroadcastService)GetComponent(typeof(LANBroadcastService));
	}
	
	public virtual void FixedUpdate()
	{
		if(searchStatus == SearchStatus.SEARCHING	&&
			Globals.NetworkData!=null				&&
			Globals.NetworkData.useMasterServer)
		{
			hostData = MasterServer.PollHostList();
			
			// Only the first host is used; with startScanTime 100 and scanTime 15, an empty list
			// times out at the first step past 115.
			if(hostData.Length > 0)				// World Found...
			{
				searchStatus = SearchStatus.GAME_FOUND;
				Globals.NetworkData.serverIP = hostData[0].ip[0];
				Globals.NetworkData.worldName = hostData[0].gameName;
				AppendMessage("Βρέθηκε ο κόσμος '" + hostData[0].gameName + "' στην IP = " + hostData[0].ip[0]);
			}
			else if(Time.time > (startScanTime + scanTime))	// Timeout...
				ServerNotFound();
		}
	}
	
	public virtual void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		// Called by Unity when the master server cannot be reached; the search stops without a
		// not-found status.
		searchStatus = SearchStatus.STOPPED;
		AppendMessage("Αποτυχία σύνδεσης με τον master server...."+info);
	}

	private void StopBroadcasting()
	{
		// Only LAN searches have a broadcast to stop; SendMessage routes the text to AppendMessage
		// on this GameObject's components.
		if(!Globals.NetworkData.useMasterServer)
		{
			lanManager.StopBroadCasting();
			SendMessage("AppendMessage", "Τέλος αυτόματης ανίχνευσης...");
		}
	}
	
	public virtual void CancelSearch()
	{
		AppendMessage("Ακύρωση αναζήτησης...");
		// The status is set to stopped before the null check, so it changes even when the method
		// throws.
		searchStatus = SearchStatus.STOPPED;
			
		if(Globals.NetworkData==null)
			throw new Exception("Δεν βρέθηκαν δεδομένα δικτύου...");
			
		StopBroadcasting();
		
		if(Globals.NetworkData.useMasterServer)
			MasterServer.ClearHostList();
	}
	
	public virtual void SearchGame(bool useMaster)
	{
		if(Globals.NetworkData==null) {
			searchStatus = SearchStatus.STOPPED;
			throw new Exception("Δεν βρέθηκαν δεδομένα δικτύου...");
		}
			
		// A second call while searching throws instead of restarting; found, not-found and stopped
		// states all allow a new search.
		if(searchStatus!=SearchStatus.SEARCHING) {
			searchStatus = SearchStatus.SEARCHING;
			Globals.NetworkData.useMasterServer = useMaster;
				
			if(Globals.NetworkData.useMasterServer)
				ScanForMasterServer();
			else
				ScanForServer();
		}
		else
			throw new Exception("Αναζήτηση παιχνιδιού σε εξέλιξη, παρακαλώ περιμένετε...");
	}
	
	private void JoinServer(string strIP, string curWorldName)
	{
		AppendMessage("Βρέθηκε ο κόσμος '" + curWorldName + "' στην IP = " + strIP);
		searchStatus = SearchStatus.GAME_FOUND;
		Globals.NetworkData.serverIP = strIP;
		Globals.NetworkData.worldName = curWorldName;
		StopBroadcasting();
	}
	
	private void ServerNotFound()
	{
		AppendMessage("Ο εξυπηρετητής δεν βρέθηκε...");
		StopBroadcasting();
		searchStatus = SearchStatus.GAME_NOT_FOUND;
	}
	
	private void ScanForServer()
	{
		SetMessage("Αναζήτηση παιχνιδιού...");
		lanManager.StartSearchBroadCasting(JoinServer, ServerNotFound);
	}

	private void ScanForMasterServer()
	{
		SetMessage("Αναζήτηση παιχνιδιού...");
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(Globals.NetworkData.gameName);
		
		// Clearing hostData and stamping the start time lets FixedUpdate measure the timeout from
		// this request.
		hostData = null;
		
		startScanTime = Time.time;
	}
	
	public virtual void SetMessage(string msg)
	{
		message = msg;
		Debug.Log(msg);
	}
	
	public virtual void AppendMessage(string msg)
	{
		message += "\n" + msg;
		Debug.Log(msg);
	}
	
	// end of class
}
