namespace Valnenix.Controls.Licensing
{
    /// <summary>
    /// The operational site of the licensing servers. <see cref="None"/> is the default site,
    /// whose endpoints carry no suffix; <see cref="Undefined"/> means the site is not known yet.
    /// </summary>
    public enum ServerLocation
    {
        [LocationDescritpion("Default")]
        None = 0,

        [LocationDescritpion("Not defined")]
        Undefined = 1,

        [LocationDescritpion("North America")]
        NorthAmerica = 2,

        [LocationDescritpion("Europe")]
        Europe = 3,
    }
}
