/*
 * Plain data shapes: a request carrying from and to strings, and a response carrying IMNews
 * entries and lastTime.
 */
using System.Collections.Generic;
using LitJson;

public class IMRequestNews
{
    public string from;
    public string to;

    public IMRequestNews()
    {

    }
}

public class IMResponeNews
{
    public List<IMNews> news;
    public string lastTime;

    public IMResponeNews()
    {

    }
}
