/*
 * Adds a weapon name and InfoID to a stat model. PlayerShooterController adds it to PlayerStat as
 * a group of decorators and passes its name and ID on to the shooter model.
 */
using System.Collections.Generic;

public class WeaponModel : PlayerStatModel
{
    public string Name { get; }
    public int InfoID { get; }

    public WeaponModel(int pID, string pName, int pInfoID, List<PlayerStatDecorator> pDecorators) : base(pID, pDecorators)
    {
        Name = pName;
        InfoID = pInfoID;
    }

    public override PlayerStatModel Clone()
    {
        var decList = new List<PlayerStatDecorator>();
        foreach (var dec in Decorators)
        {
            decList.Add(new PlayerStatDecorator(dec.Type, dec.Value));
        }

        // Returns a WeaponModel so the clone keeps the weapon name and InfoID, with fresh copies
        // of its decorators.
        return new WeaponModel(ID, Name, InfoID, decList);
    }
}
