/*
 * Converts players, player lists and ObjectData to and from byte arrays with BinaryWriter and
 * BinaryReader. Public methods frame the data and private helpers write each field, so every Read
 * helper must consume fields in exactly the order its Write counterpart produced them. Players
 * pass through SPlayer on the way out and are rebuilt directly on the way in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class Serializer
{
	// FOR CLIENT <-> SERVER
	public static byte[] SerializePlayer(Player p)
	{
		SPlayer sp = new SPlayer(p);
		
		MemoryStream memStream = new MemoryStream();
        BinaryWriter binWriter = new BinaryWriter(memStream);
       
        WritePlayer(binWriter, sp);
        binWriter.Flush();
        byte[] arrayBytes = memStream.ToArray();
        memStream.Close();
        
        return arrayBytes;
	}
	
	public static Player DeserializePlayer(byte[] bytes)
	{
		MemoryStream memStream = new MemoryStream(bytes);
		BinaryReader binReader = new BinaryReader(memStream);

        // Truncated input makes BinaryReader throw EndOfStreamException, and nothing here catches
        // it.
        return ReadPlayer(binReader);
	}
	
	public static byte[] SerializePlayerList(List<Player> players)
	{
		List<SPlayer> sPlayers = players.ConvertAll<SPlayer>(new Converter<Player, SPlayer>(SPlayer.PlayerToSPlayer));

		MemoryStream memStream = new MemoryStream();
        BinaryWriter binWriter = new BinaryWriter(memStream);
       
        // The list is prefixed with its Int32 count; the reader trusts that count, and a count of
        // zero or less yields an empty list.
        binWriter.Write(sPlayers.Count);
        foreach(SPlayer sp in sPlayers)
        	WritePlayer(binWriter, sp);
        binWriter.Flush();
        byte[] arrayBytes = memStream.ToArray();
        memStream.Close();
        
        return arrayBytes;
	}
	
	public static List<Player> DeserializePlayerList(byte[] bytes)
	{
		MemoryStream memStream = new MemoryStream(bytes);
		BinaryReader binReader = new BinaryReader(memStream);
		int count = binReader.ReadInt32();

		List<Player> players = new List<Player>();
		
		for(int i=0;i<count;i++)
			players.Add(ReadPlayer(binReader));

		return players;
	}

	public static byte[] SerializeObject(ObjectData obj)
	{
		MemoryStream memStream = new MemoryStream();
        BinaryWriter binWriter = new BinaryWriter(memStream);
       
        // A leading flag byte marks null: a null object serializes to a single false byte and
        // deserializes back to null.
        binWriter.Write(obj != null);
        if(obj != null)
        {
        	WriteString(binWriter, obj.strParent);
        	WriteString(binWriter, obj.strName);
        	WriteString(binWriter, obj.strPrefab);
        	WriteString(binWriter, obj.strConnectedWith);
        	WriteVector3(binWriter, obj.pos);
        	WriteQuaternion(binWriter, obj.rot);
        }
        binWriter.Flush();
        byte[] arrayBytes = memStream.ToArray();
        memStream.Close();
        
        return arrayBytes;
	}
	
	public static ObjectData DeserializeObject(byte[] bytes)
	{
		MemoryStream memStream = new MemoryStream(bytes);
		BinaryReader binReader = new BinaryReader(memStream);
		
		if(!binReader.ReadBoolean())
			return null;
		
		ObjectData obj = new ObjectData();
		obj.strParent = ReadString(binReader);
		obj.strName = ReadString(binReader);
		obj.strPrefab = ReadString(binReader);
		obj.strConnectedWith = ReadString(binReader);
		obj.pos = ReadVector3(binReader);
		obj.rot = ReadQuaternion(binReader);
		
		return obj;
	}
	
	private static void WritePlayer(BinaryWriter writer, SPlayer sp)
	{
		WriteString(writer, sp._name);
		WriteString(writer, sp._avatar);
		WriteVector3(writer, sp._tint);
		// Field order is name, avatar, tint, team, netID; ReadPlayer reads the same order, and
		// changing one side alone misaligns every later field.
		writer.Write(sp._team);
		WriteString(writer, sp._netID);
	}
	
	private static Player ReadPlayer(BinaryReader reader)
	{
		string name = ReadString(reader);
		string avatar = ReadString(reader);
		SVector3 tint = ReadVector3(reader);
		int team = reader.ReadInt32();
		string netID = ReadString(reader);
		
		// As in SPlayer.GetPlayer, the network ID is set after construction because it is not
		// passed to the constructor.
		Player p = new Player(name, avatar, tint.GetVector3(), team);
		p._netID = netID;
		return p;
	}
	
	private static void WriteString(BinaryWriter writer, string value)
	{
		// A presence byte lets null survive the round trip: null writes 00, while "ab" writes 01
		// and then the length-prefixed 02 61 62.
		writer.Write(value != null);
		if(value != null)
			writer.Write(value);
	}
	
	private static string ReadString(BinaryReader reader)
	{
		if(!reader.ReadBoolean())
			return null;
		return reader.ReadString();
	}
	
	/// <summary>
	/// Three 4-byte floats, 12 bytes per vector; quaternions add w for 16 bytes.
	/// </summary>
	private static void WriteVector3(BinaryWriter writer, SVector3 v)
	{
		writer.Write(v.x);
		writer.Write(v.y);
		writer.Write(v.z);
	}
	
	private static SVector3 ReadVector3(BinaryReader reader)
	{
		SVector3 v = new SVector3();
		v.x = reader.ReadSingle();
		v.y = reader.ReadSingle();
		v.z = reader.ReadSingle();
		return v;
	}
	
	private static void WriteQuaternion(BinaryWriter writer, SQuaternion q)
	{
		writer.Write(q.x);
		writer.Write(q.y);
		writer.Write(q.z);
		writer.Write(q.w);
	}
	
	private static SQuaternion ReadQuaternion(BinaryReader reader)
	{
		SQuaternion q = new SQuaternion();
		q.x = reader.ReadSingle();
		q.y = reader.ReadSingle();
		q.z = reader.ReadSingle();
		q.w = reader.ReadSingle();
		return q;
	}
	
	// end of class
}
