/// <summary>
/// Coin transaction kind; only OldCoinConvers changes CoinsTransaction, starting from balance 0.
/// </summary>
public enum CoinsTransactionType
{
    SquatReward,
    ShareReward,
    CashOut,
    OldCoinConvers
}
