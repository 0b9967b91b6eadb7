/*
 * Subscribes to game-table and action events on the game network and routes each kind. Four table
 * routes share one handler that wraps the payload and queues it in the table network data. The
 * player update fills the seats and offline flags on the current table. Action lists are passed
 * one entry at a time to the action manager. Nothing arrives until RegisterEvents is called, and
 * Unregister drops every registration made under this instance.
 */
using System.Collections.Generic;
using System.Linq;

internal class GameNetworkEventDispatcher
{
	public GameNetworkEventDispatcher()
	{
	}

	public void Unregister()
	{
		GameManager.Network.UnregisterEvents(this);
	}

	public void RegisterEvents()
	{
		GameManager.Network.RegisterEvent(this, "GameTable.OnInitTableState",
			OnGameTableData);
		GameManager.Network.RegisterEvent(this, "GameTable.OnUpdatePokers",
			OnGameTableData);
		GameManager.Network.RegisterEvent(this, "GameTable.OnUpdateTableState",
			OnGameTableData);
		GameManager.Network.RegisterEvent(this, "GameTable.OnAction",
			OnGameTableData);
		GameManager.Network.RegisterEvent(this, "GameTable.OnUpdatePlayers",
			GameTable_OnUpdatePlayers);
		GameManager.Network.RegisterEvent(this, "OnGameActions",
			OnGameActions);
	}

	private void GameTable_OnUpdatePlayers(JsonObject data)
	{
		JsonArray player_datas = JsonObjectUtility.GetArray(data, "players");
		if (player_datas != null)
		{
			List<PlayerInfoData> playersDatas = new List<PlayerInfoData>();
			List<int> scores = new List<int>();
			if (GameManager.GameTable.Current != null)
			{
				GameInfoData[] gameInfos = GameManager.GameTable.Current.GameInfo;
				// Scores are added in the same order as players, so SetSeats receives matching
				// arrays. A player not yet cached locally triggers a server fetch that is not
				// awaited here.
				foreach (JsonObject j in player_datas)
				{
					PlayerInfoData user = new PlayerInfoData();
					user.UID = JsonObjectUtility.Get<int>(j, "uid");
					user.IP = JsonObjectUtility.Get<string>(j, "ip");
					scores.Add(JsonObjectUtility.Get<int>(j, "score"));
					if (GameManager.Players.GetPlayerInfoLocal(user.UID) == null)
					{
						GameManager.Players.GetPlayerInfoFromServer(user.UID);
					}

					playersDatas.Add(user);

					// Entries with UID 0 skip the offline-flag lookup.
					if (gameInfos != null && gameInfos.Length > 0 && user.UID != 0)
					{
						GameInfoData gameInfo = gameInfos.FirstOrDefault(p => p.UID == user.UID);
						if (gameInfo != null)
						{
							gameInfo.IsOffline = JsonObjectUtility.Get<int>(j, "offline") == 1;
						}
					}
				}

				GameManager.GameTable.Current.SetSeats(playersDatas.ToArray(), scores.ToArray());
			}
		}

		// This message is sent even when the players array is missing or no table is current.
		GameMessage m = new GameMessage("OnSetPlayersDatas");
		GameManager.SendGameMessage(m);
	}

	private void OnGameActions(JsonObject data)
	{
		JsonArray acts = JsonObjectUtility.GetArray(data, "acts");
		if (acts != null)
		{
			foreach (JsonObject o in acts)
			{
				string type = JsonObjectUtility.Get<string>(o, "type");
				GameDictData args = new GameDictData();
				args.FillDatas(o);

				GameActionManager.Invoke(type, args);
			}
		}
	}

	private void OnGameTableData(JsonObject data)
	{
		GameTableNetworkData ntd = new GameTableNetworkData(data);
		// DataType takes the payload's __route value, so the queued entries from the shared
		// handler can still be told apart.
		ntd.DataType = JsonObjectUtility.Get<string>(data, "__route");
		GameManager.TableNetworkDatas.AddNetworkData(ntd);
	}
}
