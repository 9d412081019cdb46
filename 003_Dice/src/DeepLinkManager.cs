using Dice.Client;
using Opencoding.CommandHandlerSystem;
using Cymetec;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

[RegisteredSingleton]
public class DeepLinkManager : MonoBehaviour
{
	void Start()
	{
		CommonServiceFactory.Register(this);

		CymetecPlatform.Instance.OnDeepLinkRequested += uri =>
		{
			RaiseDeepLink(uri);
		};

		// Google Play links are opened outside the app; every other deep link is left to other
		// DomainEvents listeners.
		DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>(evt =>
		{
			// HACK: support redirecting to Google Play
			if (evt.Uri.Host == "play.google.com")
			{
				Application.OpenURL(evt.Uri.AbsoluteUri);
			}
		});

		// Signal readiness only after both handlers are attached, so a link delivered as soon as
		// the platform is ready already has a listener.
		CymetecPlatform.Instance.SetReadyForDeepLinks();
	}

	// Entry point to use when you know a Uri and need to send the DeepLinkRequested
	// through our EventBus to our Listeners
	public void RaiseDeepLink(System.Uri uri)
	{
		Debug.Log("Raising DeepLink request for [" + uri + "]");
		
		DomainEvents.Raise(new DeepLinkRequestedEvent
		{
			Uri = uri
		});
	}

	// Entry point to use when a deep link string is presented
	public void RaiseDeepLink(string link)
	{
		System.Uri parseUri = null;
		// Relative or malformed strings fail TryCreate and are dropped without raising an event or
		// logging.
		if (System.Uri.TryCreate(link, System.UriKind.Absolute, out parseUri))
		{
			RaiseDeepLink(parseUri);
		}
	}

	[CommandHandler(Name = "deeplink", Description = "Raise the deep link url as if a user had visited the link externally or internally")]
	public void RaiseDeepLinkDebug(string url)
	{
		RaiseDeepLink(url);
	}
}
