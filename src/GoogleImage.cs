/// The profile-image part of a Google+ people reply ({"image":{"url":...,"isDefault":...}}).
public class GoogleImage
{
    public class Image
    {
        public string url;
        public bool isDefault;
    }

    public Image image;
}
