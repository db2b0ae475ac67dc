/// <summary>
/// A numbered mission entry with the statement shown to the player.
/// </summary>
public interface IStatement
{
    string GetID();

    int GetNumber();

    string GetStatement();
}
