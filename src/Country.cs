/// <summary>
/// Holds an integer id and a name, set once by the constructor and read back through two getters.
/// </summary>
public struct Country
{
    int id;
    string name;
    public Country(int id, string name)
    {
        this.id = id;
        this.name = name;
    }
    public int GetId()
    {
        return this.id;
    }
    public string GetName()
    {
        return this.name;
    }
}
