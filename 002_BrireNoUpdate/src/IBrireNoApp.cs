namespace BrireNo.Contracts
{
    /// <summary>
    /// What a loader calls on the tool DLL it loads: the loaders find the class that implements it by a type scan.
    /// </summary>
    public interface IBrireNoApp
    {
        void ShowFormSN();
    }
}
