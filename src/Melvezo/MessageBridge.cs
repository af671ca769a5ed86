using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
  /// <summary>
  /// MessageBridge is a something like a port of a cord.
  /// Behave as a facade pattern, to hide the dispatcher and message queue.
  /// Cord and MessageBridge map many-to-many, but in most cases,
  /// one cord has one MessageBridge, but not always.
  /// </summary>
  public class MessageBridge
  {
    #region Messages
    public class ConnectCall : MessageBase
    {
      public Cord Client;
      public Cord Server;
      public MessageProtocol Protocol;
      // this maybe null which means allow all messages of specified protocol.
      public object ProtocolFilter;
    };

    public class DisconnectCall : MessageBase
    {
      public Cord Client;
      public Cord Server;
      public MessageProtocol Protocol;
      // this maybe null which means allow all messages of specified protocol.
      public object ProtocolFilter;
    };

    public class Opened : MessageBase
    {
      public Link Link;
    }

    public class Closing : MessageBase
    {
      public MessageBridge Sender;
      public Link Link;
    }

    public class Prepared : MessageBase
    {
      public Link Link;
    }
    #endregion

    public class Link
    {
      public Cord Client;
      public Cord Server;
      public Cord Initiator;
      public MessageProtocol Protocol;
      // this maybe null which means allow all messages of specified protocol.
      public object ProtocolFilter;

      public Cord GetCounterCord(Cord cord)
      {
        // Returns Client when the given cord is neither end, so callers must pass one of the two
        // ends.
        if (Client != cord)
          return Client;
        // can't assume curCord is always Client or Server.
        // IO.BridgeClient need Client has more than one link.
        return Server;
      }
    }

    #region Private
    public MessageBridgeQueue Queue = new MessageBridgeQueue();
    Cord curCord;
    Dispatcher dispatcher;
    bool stopCommanded;
    List<Link> links = new List<Link>();
    Dictionary<Link, LinkCurator> linkToCurator = new Dictionary<Link, LinkCurator>();

    public void Initialize(Cord cord = null)
    {
      // Drops anything queued before this cord took the bridge, so old messages never reach the
      // new dispatcher.
      Queue.Clear();
      // curCord can be null, when initializing first cord.
      curCord = cord;
      stopCommanded = false;
      dispatcher = curCord.GetDispatcher();
      dispatcher.RegisterMethods(this);
    }

    public void Cleanup()
    {
      // Links are closed while the dispatcher is still registered, so Closing reaches local
      // handlers and counter cords.
      DisconnectAll();
      Queue.Clear();
      dispatcher.UnregisterMethods(this);
      dispatcher = null;
      curCord = null;
    }

    public void Update()
    {
      DispatchQueue();
    }

    // This method is showing the reason why ConnectCall isn't good
    // for parent like API because of this complexity.
    public void Connect(Link link)
    {
      ConnectCall call = new ConnectCall();
      if (link.Client != null)
        call.Client = link.Client;

      call.Server = link.Server;
      call.Protocol = link.Protocol;
      call.ProtocolFilter = link.ProtocolFilter;
      // If curCord isn't the owner of this bridge,
      // Connect request shoud reach owner bridge.
      // So we use dispatch to queued dispatch.
      Queue.EnqueueDispatch(null, null, call, null);
    }

    public void Disconnect(Link link)
    {
      DisconnectCall call = new DisconnectCall();
      if (link.Client != null)
        call.Client = link.Client;

      call.Server = link.Server;
      call.Protocol = link.Protocol;
      call.ProtocolFilter = link.ProtocolFilter;
      // If curCord isn't the owner of this bridge,
      // Disconnect request shoud reach owner bridge.
      // So we use dispatch to queued dispatch.
      Queue.EnqueueDispatch(null, null, call, null);
    }

    [Handler]
    void Handler(ConnectCall call)
    {
      if (call.Client == call.Server)
      {
        Debug.LogError("MessageBridge.Handler(): Client and Server are same.");
        return;
      }

      // A bridge only builds links that include its own cord; the current cord becomes the
      // initiator.
      if (call.Client != curCord && call.Server != curCord)
      {
        Debug.LogError("MessageBridge.Handler(): One of client/server should be current cord.");
        return;
      }
      Link link = new Link();
      link.Client = call.Client;
      link.Server = call.Server;
      link.Initiator = curCord;
      link.Protocol = call.Protocol;
      link.ProtocolFilter = call.ProtocolFilter;
      DoConnect(link);
    }

    [Handler]
    void Handler(DisconnectCall call)
    {
      Link link = new Link();
      if (call.Client != null)
        link.Client = call.Client;

      link.Server = call.Server;
      link.Protocol = call.Protocol;
      link.ProtocolFilter = call.ProtocolFilter;
      DoDisconnect(link);
    }

    [Handler]
    void Handler(Closing msg)
    {
      // This bridge dispatched the message itself in NotifyClosing and has already removed or is
      // removing the link.
      if (msg.Sender == this)
        return;

      int index = FindIndex(msg.Link);
      if(index == -1)
      {
        Debug.LogError("MessageBridge.Handler(): No such link.");
        return;
      }

      DoDisconnect(links[index]);
    }

    [Handler]
    void Handler(Prepared msg)
    {
      // The initiator's Prepared comes back from the counter cord once both ends hold the link, so
      // only then is Opened sent; the other end installs the link and answers.
      if (msg.Link.Initiator == curCord)
        NotifyOpended(msg.Link);
      else
        DoConnect(msg.Link);
    }

    [Handler]
    void Handler(Cord.StopCall msg)
    {
      stopCommanded = true;
    }

    int FindIndex(Link target)
    {
      for (int i = 0; i < links.Count; i++)
      {
        if (IsSame(links[i], target))
          return i;
      }
      return -1;
    }

    bool IsSame(Link lhs, Link rhs)
    {
      if (lhs.Client != rhs.Client)
        return false;

      if (lhs.Server != rhs.Server)
        return false;

      if (!lhs.Protocol.Equals(rhs.Protocol))
        return false;

      // A null filter on the stored link (lhs) matches any filter on the target, but a non-null
      // one must equal the target's; the check is not symmetric.
      if (lhs.ProtocolFilter != null || rhs.ProtocolFilter != null)
      {
        if (lhs.ProtocolFilter != null && !lhs.ProtocolFilter.Equals(rhs.ProtocolFilter))
          return false;
      }

      return true;
    }

    void DisconnectAll()
    {
      // Always takes index 0 because DoDisconnect removes the link, so the list shrinks until
      // empty.
      while (0 < links.Count)
        DoDisconnect(links[0]);
    }

    bool DoConnect(Link link)
    {
      // perhaps there are many common causes.
      // GameState -> GameManager -> GameManager.IO -> GameClient
      // server -> BridgeServer -> BridgeClient -> server
      if (FindIndex(link) != -1)
      {
        Debug.LogError("MessageBridge.DoConnect(): Connection already exist: "
            + link.Client.Id + " / " + link.Client.Name + " / "
            + link.Server.Id + " / " + link.Server.Name + " / "
            + link.Initiator.Id + " / " + link.Initiator.Name + " / "
            + link.Protocol.GetType().Name + " / "
            + link.ProtocolFilter);
        return false;
      }

      // The link is stored before Prepared is sent, so a reply arriving later finds it in links.
      InstallLink(link);

      Prepared msg = new Prepared();
      msg.Link = link;
      DispatchToCounterCord(link, msg);
      // If curCord called the connect, not need to
      // notify about opened, this finish by itself.
      if(link.Initiator != curCord)
        NotifyOpended(link);

      return true;
    }

    void DispatchToCounterCord(Link link, MessageBase msg)
    {
      link.GetCounterCord(curCord).GetQueue().EnqueueDispatch(null, null, msg, null);
    }

    /// <summary>
    /// Removes the stored link found by FindIndex, not the passed object, so a link rebuilt from a
    /// DisconnectCall or Closing message still finds its curator.
    /// </summary>
    bool DoDisconnect(Link link)
    {
      int index = FindIndex(link);
      if (index == -1)
      {
        Debug.LogError("MessageBridge.DoDisconnect(): Connection already exist: "
            + link.Client.Id + " / " + link.Client.Name + " / "
            + link.Server.Id + " / " + link.Server.Name + " / "
            + link.Initiator?.Id + " / " + link.Initiator?.Name + " / "
            + link.Protocol.GetType().Name + " / "
            + link.ProtocolFilter);
        return false;
      }

      // Closing goes out before the curator is cleaned up, so local handlers still see the link
      // while it is being closed.
      NotifyClosing(link);
      UninstallLink(index);

      return true;
    }

    void NotifyOpended(Link link)
    {
      Opened opened = new Opened();
      opened.Link = link;
      opened.Dispatch();
    }

    void NotifyClosing(Link link)
    {
      Closing closing = new Closing();
      closing.Sender = this;
      closing.Link = link;
      closing.Dispatch();
      // The counter cord gets the same Closing; its bridge drops its own copy, and the Sender
      // check keeps this bridge from handling its own Closing twice.
      DispatchToCounterCord(link, closing);
    }

    void InstallLink(Link link)
    {
      LinkCurator curator = new LinkCurator();
      // Each link owns one curator; UninstallLink must clean it up before removing the entry.
      curator.Initialize(link, curCord);
      links.Add(link);
      linkToCurator.Add(link, curator);
    }

    void UninstallLink(int index)
    {
      Link link = links[index];
      LinkCurator curator;
      curator = linkToCurator[link];
      curator.Cleanup();
      linkToCurator.Remove(link);
      links.RemoveAt(index);
    }

    void DispatchQueue()
    {
      List<MessageBridgeQueue.Entry> buffer = Queue.BeginDequeue();
      for (int i = 0; i < buffer.Count; ++i)
      {
        MessageBridgeQueue.Entry entry = buffer[i];
        // if link is null, it is for care of parent cord or counter cord.
        if (entry.Link != null)
        {
          // An entry for a link already uninstalled is logged and skipped instead of dispatched.
          LinkCurator curator = linkToCurator.GetOrDefault(entry.Link);
          if(curator == null)
          {
            Debug.LogError("MessageBridge.DispatchQueue(): No such link.");
            continue;
          }

          curator.Dispatch(entry);
        }
        else
        {
          switch(entry.Kind)
          {
            case DispatchKind.Call:
              dispatcher.Dispatch(entry.Receiver, entry.Message as MessageBase, entry.Filter);
              break;
            case DispatchKind.Request:
              dispatcher.Request(entry.Message as RequestBase, entry.ReplyAs, entry.Filter);
              break;
            case DispatchKind.Reply:
              dispatcher.Reply(entry.Message as RequestBase);
              break;
          }
        }

        // Checked after each entry, so a Cord.StopCall handled mid-batch stops the rest of this
        // batch from being handed out; EndDequeue still runs.
        if (stopCommanded)
          break;
      }
      Queue.EndDequeue();
    }
    #endregion
  }
}
