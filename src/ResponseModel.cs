/// <summary>
/// Shared response header with a numeric code and a message, which AvatarModel extends with data.
/// </summary>
[System.Serializable]
public class ResponseModel
{
    public int code;
    public string msg;
}
