/*
 * Shows the wallet's coin balance and redraws it on each coin-change event while the object lives;
 * Start draws the first value, and the offset argument is ignored in favor of the current balance.
 */
using UnityEngine;
using PriveLio;

public class CoinCtrl : MonoBehaviour
{
    public tk2dTextMesh textMoney;

    void Awake()
    {
        Wallet.coinCallback += OnChangeCoinCount;
    }

    void OnDestroy()
    {
        Wallet.coinCallback -= OnChangeCoinCount;
    }

    void Start()
    {
        OnChangeCoinCount(0);
    }

    private void OnChangeCoinCount(int offset)
    {
        int balance = Wallet.balance;
        textMoney.text = string.Format("x{0}", balance);
        textMoney.Commit();
    }
}
