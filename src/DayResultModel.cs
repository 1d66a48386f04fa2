/*
 * Holds one day's result (a date, the account at the start of the day, a final account and the
 * day's transactions) plus a Transaction record for the icon, name and amount of each entry. Each
 * struct has a static pair that turns a boxed value into UTF-8 JSON bytes and back. DayResultView
 * takes DayInitialAccount as the starting balance and adds each transaction amount to it in order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

public struct DayResultModel
{
    public int Date { get; set; }
    public int DayInitialAccount { get; set; }
    public int Account { get; set; }
    public IEnumerable<Transaction> Transactions { get; set; }

    public DayResultModel(int pDate, int pDayInitialAccount, int pAccount, IEnumerable<Transaction> pTransactions)
    {
        Date = pDate;
        DayInitialAccount = pDayInitialAccount;
        Account = pAccount;
        Transactions = pTransactions;
    }

    /// <summary>
    /// The argument must be a boxed DayResultModel; any other type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public static byte[] Serialize(object pObject)
    {
        var json = JsonConvert.SerializeObject((DayResultModel)pObject);
        return Encoding.UTF8.GetBytes(json);
    }

    public static object Deserialize(byte[] pData)
    {
        // Returns the struct boxed as object; Json.NET fills the IEnumerable Transactions property
        // with a list it builds.
        return JsonConvert.DeserializeObject<DayResultModel>(Encoding.UTF8.GetString(pData));
    }



}

[Serializable]
public struct Transaction
{
    public IconTypes Icon { get; set; }
    public string Name { get; set; }
    public int Amount { get; set; }

    public Transaction(IconTypes pIcon, string pName, int pAmount)
    {
        Icon = pIcon;
        Name = pName;
        Amount = pAmount;
    }


    public static byte[] Serialize(object pObject)
    {
        // Same UTF-8 JSON byte format as the DayResultModel pair, for one Transaction; a
        // non-Transaction argument throws on the cast.
        var json = JsonConvert.SerializeObject((Transaction)pObject);
        return Encoding.UTF8.GetBytes(json);
    }

    public static object Deserialize(byte[] pData)
    {
        return JsonConvert.DeserializeObject<Transaction>(Encoding.UTF8.GetString(pData));
    }


}
