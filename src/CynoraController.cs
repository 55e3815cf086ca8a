using UnityEngine;

/// <summary>
/// The coin wallet: the balance is GameData.LymBalance, and every change is posted to the server as
/// a transaction.
/// </summary>
public static class CynoraController
{
    public static int CoinBalance
    {
        get { return GameData.LymBalance; }
    }

    /// <summary>
    /// Refuses (returns false) a transaction that would take the balance below 0. Otherwise stores the
    /// new balance, adds the amount to the coins to claim, posts the transaction and returns true.
    /// </summary>
    public static bool CoinsTransaction(int amount, CoinsTransactionType type)
    {
        // OldCoinConvers runs inside the LymBalance getter before its key exists, where reading the
        // balance would recurse without end, so that transaction starts from 0.
        int balance = type == CoinsTransactionType.OldCoinConvers ? 0 : CoinBalance;
        if (balance + amount < 0)
        {
            return false;
        }

        GameData.LymBalance = balance + amount;
        GameData.CoinsToClaim += amount;
        Singleton<CynoraServerController>.Instance.PostTransaction(new TransactionInfo(TimeController.CurrentTime, SystemInfo.deviceUniqueIdentifier, amount));
        return true;
    }
}
