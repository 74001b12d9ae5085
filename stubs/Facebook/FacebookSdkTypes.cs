// Stand-in for the Facebook SDK's token, result container and handler types (Facebook.Unity) the SDK glue names.
namespace Facebook.Unity
{
    public class AccessToken
    {
    }

    public class ResultContainer
    {
    }

    public interface IFacebookCallbackHandler
    {
    }

    public interface IFacebookResultHandler
    {
    }
}
