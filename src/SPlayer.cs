/*
 * Flat, serializable copy of a Player's name, avatar, tint, team and network ID. GetPlayer
 * rebuilds a Player through its constructor and then restores the network ID, and the static
 * converters wrap both directions.
 */
using System;

[Serializable]
public class SPlayer
{
	public string _name;
	public string _avatar;
	public SVector3 _tint;
	public int _team;
	public string _netID;
	
	public SPlayer(Player p)
	{
		this._name = p._name;
		this._avatar = p.avatar;
		this._tint = new SVector3(p._tint);
		this._team = p._team;
		this._netID = p._netID;
	}

	public virtual Player GetPlayer()
	{
		Player p = new Player(_name, _avatar, _tint.GetVector3(), _team);

		p._netID = this._netID;
		return p;
	}
	
	// Converters
	public static SPlayer PlayerToSPlayer(Player p)
	{
		return new SPlayer(p);
	}
	
	public static Player SPlayerToPlayer(SPlayer sp)
	{
		return sp.GetPlayer();
	}
	// end of converters
}
