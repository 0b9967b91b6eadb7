/*
 * Keeps a UID-keyed cache of player info and fills it from two server requests.
 * GetPlayerInfoFromServer replaces the whole entry and also refreshes the own profile when the UID
 * matches. UpdatePlayerInfoFromServer merges only the requested fields into the cached entry, or
 * into a new one, and then announces the change with an OnUpdatePlayerInfo message. Each field
 * request is described by a GetPlayerInfoNameDef that pairs a field name with a typed setter.
 */
using System;
using System.Collections.Generic;

internal class GamePlayerInfoController
{
	private Dictionary<int, PlayerInfoData> _playerInfoCache = null;

	public GamePlayerInfoController()
	{
		_playerInfoCache = new Dictionary<int, PlayerInfoData>();
	}

	/// <summary>
	/// Updates the player info. if the player is not exist then add it.
	/// </summary>
	public void UpdatePlayerInfo(PlayerInfoData data)
	{
		if (data == null) return;

		// Indexer assignment adds or replaces, so a newer object for the same UID overwrites the
		// cached one.
		_playerInfoCache[data.UID] = data;
	}

	/// <summary>
	/// Removes the player info.
	/// </summary>
	public void RemovePlayerInfo(int uid)
	{
		if (_playerInfoCache.ContainsKey(uid))
		{
			_playerInfoCache.Remove(uid);
		}
	}

	/// <summary>
	/// Gets the latest player info.
	/// </summary>
	public PlayerInfoData GetPlayerInfoLocal(int uid)
	{
		if (_playerInfoCache.ContainsKey(uid))
		{
			return _playerInfoCache[uid];
		}

		return null;
	}

	public IEnumerable<PlayerInfoData> GetAllLocalPlayerInfo()
	{
		if (_playerInfoCache != null && _playerInfoCache.Count > 0)
		{
			// Returns the live value collection rather than a copy; an empty cache yields null
			// instead of an empty sequence.
			return _playerInfoCache.Values;
		}

		return null;
	}

	public void ClearPlayerInfo()
	{
		_playerInfoCache.Clear();
	}

	internal void GetPlayerInfoFromServer(int uid)
	{
		// UID 0 is never requested from the server.
		if (uid == 0) return;

		DebugOutput.LogError("GetPlayerInfoFromServer" + uid);

		GameManager.Network.Request("connector.gameHandler.getPlayerInfo")
			.Add("uid", uid)
			.OnResponse((request, data) =>
			{
				if (JsonObjectUtility.IsOK(data))
				{
					PlayerInfoData player = JsonObjectUtility.GetPlayerInfoData(data, "player");
					if (GameManager.MyProfile != null && player != null)
					{
						if (player.UID == GameManager.MyProfile.UID)
						{
							GameManager.UpdateMyProfile(player);
						}
					}

					// This runs even when the reply held no player, and UpdatePlayerInfo then
					// ignores the null.
					UpdatePlayerInfo(player);
				}
			});
	}

	internal void UpdatePlayerInfoFromServer(int uid, params GetPlayerInfoNameDefBase[] infoNames)
	{
		GameManager.Network.Request("mainHall.playerHandler.getPlayerInfo")
			.Add("uid", uid)
			.Add("infoNames", JsonObjectUtility.ToJsonArray<GetPlayerInfoNameDefBase, string>(infoNames, p => p.Name))
			.OnResponse((request, data) =>
			{
				if (JsonObjectUtility.IsOK(data))
				{
					JsonObject info = JsonObjectUtility.GetJsonObject(data, "info");
					int tmpUID = JsonObjectUtility.Get<int>(info, "uid");
					PlayerInfoData player = GetPlayerInfoLocal(tmpUID);
					if (player == null)
					{
						player = new PlayerInfoData();
						player.UID = tmpUID;
					}

					// Only names present in the reply are applied, and each definition stores its
					// own field, so fields that were not requested keep their cached values.
					foreach (GetPlayerInfoNameDefBase nameDef in infoNames)
					{
						object d;
						if (info.TryGetValue(nameDef.Name, out d))
						{
							nameDef.Invoke(player, d);
						}
					}

					UpdatePlayerInfo(player);
					GameMessage msg = new GameMessage("OnUpdatePlayerInfo");
					msg.IntValue = player.UID;
					GameManager.SendGameMessage(msg);
				}
			});
	}
}

/// <summary>
/// Names one player-info field to request and applies its raw reply value to a PlayerInfoData.
/// </summary>
public abstract class GetPlayerInfoNameDefBase
{
	private Action<PlayerInfoData, object> _callback;
	private string _name;

	public string Name
	{
		get { return _name; }
		private set { _name = value; }
	}

	public GetPlayerInfoNameDefBase(string name)
	{
		Name = name;
	}

	internal abstract void Invoke(PlayerInfoData data, object value);
}

public class GetPlayerInfoNameDef<T> : GetPlayerInfoNameDefBase
{
	private Action<PlayerInfoData, T> _callback;
	private string _name;

	public string Name
	{
		get { return _name; }
		private set { _name = value; }
	}

	internal GetPlayerInfoNameDef(string name, Action<PlayerInfoData, T> callback) : base(name)
	{
		_callback = callback;
	}

	internal override void Invoke(PlayerInfoData data, object value)
	{
		if (_callback != null)
		{
			try
			{
				// A reply value of another type throws here; the exception is logged instead of
				// propagating, and that field is left unchanged.
				T v = (T)value;
				_callback.Invoke(data, v);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogException(ex);
			}
		}
	}
}
