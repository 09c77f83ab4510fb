// The plate a networked car shows.
public class PlateData
{
}
