// One relationship type.
[System.Serializable]
public class RelDetail
{
	public string Name;
	public int ID;
}
