using UnityEngine;
public class PointInfo  {
    public int pointID;//地点ID
    public int getPoint;//获取该地点的积分
    public int getCount;//当前拥有的收集数量
    public int getNextTime;//多少天以后，可以再次领取该地点上的积分
    public string pointName;//地点名称
    /// <summary>
    /// Fields keep their defaults until set: numbers zero, pointName null.
    /// </summary>
    public PointInfo() { }
}
