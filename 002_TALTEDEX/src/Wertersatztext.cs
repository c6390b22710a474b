/// <summary>
/// Maps one text as the device reports it (DeviceText) to the replacement shown instead
/// (ErsatzText). Both lookups key these by DeviceText, and ToString yields the replacement.
/// </summary>
public class Wertersatztext
{
    private string _DeviceText;

    private string _ErsatzText;

    public Wertersatztext() { _DeviceText = ""; _ErsatzText = ""; }

    public Wertersatztext(string deviceText, string ersatzText) { _DeviceText = deviceText; _ErsatzText = ersatzText; }

    public string DeviceText
    {
        get { return _DeviceText; }
        set { _DeviceText = value; }
    }

    public string ErsatzText
    {
        get { return _ErsatzText; }
        set { _ErsatzText = value; }
    }

    public override string ToString()
    {
        return _ErsatzText;
    }
}
