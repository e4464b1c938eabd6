/// <summary>
/// Value type holding a friend's name, photo and id.
/// </summary>
public struct RandomFriend
{
    public string name;
    public string photo;
    public string id;

    public override string ToString()
   {
       return "Name: " + name +" ,id: " + id;
   }
}
