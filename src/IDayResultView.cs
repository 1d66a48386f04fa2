/*
 * Day-result screen view that shows an account balance, that account's transactions and a date.
 */
using System.Collections.Generic;

public interface IDayResultView
{
	void Show();
	void Hide();
	void BindAccount(int pAccount);
	void BindTransactions(int pAccount, IEnumerable<Transaction> pTransactions);
	void BindDate(int pDate);
}
