/*
 * Owns the single current table on the client. The constructor uses reflection to collect every
 * subclass of GameTableBase and ResultDataBase in this assembly. CreateNew always builds a
 * GameCddTable, resets GameManager.GameResult, seats the players and then applies the state
 * snapshot. ClearTable clears each seat, and DeleteTable drops the table.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
class GameTableController
{
    private Type[] _gameTableTypes;
    private Type[] _resultDataTypes;

    public GameTableController()
    {
        var asm = Assembly.GetAssembly(typeof(GameTableController));
        _gameTableTypes = asm.GetTypes().Where(p => p.IsSubclassOf(typeof(GameTableBase))).ToArray();
        _resultDataTypes = asm.GetTypes().Where(p => p.IsSubclassOf(typeof(ResultDataBase))).ToArray();
    }

    public string Type { get; private set; }

    public GameTableBase Current { get; private set; }

    public bool IsTableAvailable { get { return Current != null && !Current.IsFinished; } }

    public void CreateNew(string id, string type, int step, int maxStep, PlayerInfoData[] baseData, GameInfoData[] users, GameTableConfigData config, GameTableStateData data)
    {
        Type = GameConstants.GameType;
        Current = new GameCddTable(id, config);

        GameManager.GameResult = new ResultData();

        Current.Type = type;
        Current.Step = step;
        Current.MaxStep = maxStep;
        // On the new table GameInfo is still null here, so SetSeats only fills PlayerBaseData and
        // SeatOffset; InitTableState then builds GameInfo.
        Current.SetSeats(baseData);
        Current.InitTableState(users, data);
    }


    public void Update(float deltaTime)
    {
        if(Current != null && Current.CurrentUser != null){
           

        }
    }
 
    public bool CheckId(string tableId)
    {
        if (Current != null && Current.Id == tableId)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls Clear on each seat but keeps Current and its seat array; Current must not be null.
    /// </summary>
    internal void ClearTable()
    {
        for (int i = 0; i < Current.GameInfo.Length; i++)
        {
            Current.GameInfo[i].Clear();
        }
      
    }

    internal void DeleteTable()
    {
        Current = null;
    }



  
 
}
