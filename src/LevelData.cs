/*
 * Level definition filled from an Amf3Object.
 */
using System.Collections.Generic;
using Amf;

public class LevelData: BaseData
{
    public int number;
    public int area;
    public int bubblesNum;
    public int columnsToWin;
    public List<int> stars;
    public string layout;

    public LevelData()
    {

    }

    protected override void fillData(Amf3Object data)
    {
        number = (int)data["id"];
        area = (int)data["areaId"];
        bubblesNum = (int)data["bubblesNum"];
        // Fixed at 2, not read from the payload.
        columnsToWin = 2;
        layout = (string)data["layout"];
        // stars must be a nested Amf3Array whose dense part is a List<object> of boxed ints;
        // [1000, 2000, 3000] becomes a List<int> with the same values.
        stars = ((List<object>)((Amf3Array)data["stars"]).DenseArray).ConvertAll<int>(delegate(object i) { return (int)i; });
    }

    public override string ToString()
   {
       return "Level: " + number + " , Area: " + area;
   }
}
