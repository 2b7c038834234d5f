using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

/// <summary>
/// Published when the user opens a page, with the name of the page and of the page or tab it
/// belongs with, if any.
/// </summary>
public class PageVisitNotification : INotification
{
    public PageVisitNotification(string pageName, string relatedPageName = null)
    {
        PageName = pageName;
        RelatedPageName = relatedPageName;
    }

    public string PageName { get; }
    public string RelatedPageName { get; }
}
