using System;
using System.ComponentModel;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events
{
    /// <summary>
    /// Published by the host when the application closes; a subscriber that cannot leave its
    /// content sets Cancel.
    /// </summary>
    public class CloseEvent : PubSubEvent<CancelEventArgs>
    {
    }

    public class CloseContentEvent : PubSubEvent<CloseContentEventArgs>
    {
    }

    public class ShowItemEvent<T> : PubSubEvent<T>
    {
    }

    public class CopyItemEvent<T> : PubSubEvent<T>
    {
    }

    public class DeleteItemsEvent<T> : PubSubEvent<DeleteItemsEventArgs<T>>
    {
    }

    /// <summary>
    /// Published by the repository with the entity's interface as T when an entity is added.
    /// </summary>
    public class ItemAddedEvent<T> : PubSubEvent<T>
    {
    }

    /// <summary>
    /// Published by the repository with the entity's interface as T when an entity is removed.
    /// </summary>
    public class ItemDeletedEvent<T> : PubSubEvent<T>
    {
    }

    public class AddItemEvent : PubSubEvent<AddItemEventArgs>
    {
    }

    public class ShowItemsEvent : PubSubEvent<ShowItemsEventArgs>
    {
    }

    /// <summary>
    /// Published by the host with the text to find.
    /// </summary>
    public class FindEvent : PubSubEvent<string>
    {
    }

    public class ReportEvent : PubSubEvent<ReportEventArgs>
    {
    }

    /// <summary>
    /// Published by the host when editing is switched on or off.
    /// </summary>
    public class EditEnabledChangedEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Published by the application settings when the display units change.
    /// </summary>
    public class UnitsChangedEvent : PubSubEvent<EventArgs>
    {
    }

    public class DebugShowContentEvent : PubSubEvent<DebugShowContentEventArgs>
    {
    }
}
