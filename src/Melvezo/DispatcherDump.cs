/*
 * Builds readable text dumps of the handlers a Dispatcher holds, as extension methods on it. Each
 * public entry point looks up the per-message-type handler group in the dispatcher's TypeToGroup
 * map and passes one StringBuilder down to private Dump helpers, which append indented lines to
 * it. The group-level helper walks the group's filters and then the null filter, and the
 * filter-level helper writes one line per handler.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
public static class DispatcherDump
{
    //============================================================
    // public
    //============================================================

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string DumpHandler(this Dispatcher d, Type type, object filter)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("Dispatcher.DumpHandler(): Type: {0}\n", type.FullName);

        // A type with no group comes back as null here and is reported as "No Handlers at all"
        // instead of failing.
        var group = d.TypeToGroup.GetOrDefault(type);
        if (null != group)
        {
            // Only the handler list for the given filter is written, indented two spaces under the
            // header.
            group.Dump(sb, 2, filter);
        }
        else
        {
            sb.Indent(2).AppendLine("No Handlers at all");
        }
        return sb.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string DumpHandler(this Dispatcher d, Type type)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("Dispatcher.DumpHandler(): Type: {0}\n", type.FullName);
        
        var group = d.TypeToGroup.GetOrDefault(type);
        if (null != group)
        {
            // Indent 0 here, unlike the filtered overload, so the filter lines sit flush under the
            // header line.
            group.Dump(sb, 0);
        }
        else
        {
            sb.Indent(2).AppendLine("No Handlers at all");
        }
        return sb.ToString();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string DumpHandler(this Dispatcher d)
    {
        var sb = new StringBuilder();
        sb.AppendFormat("Dispatcher.DumpHandler(): TypeCount: {0}\n", d.TypeToGroup.Count);

        foreach (var iter in d.TypeToGroup)
        {
            sb.AppendLine("Type: " + iter.Key);
            var group = iter.Value;
            // Each group's lines are indented two spaces under its "Type:" line.
            group.Dump(sb, 2);
        }

        return sb.ToString();
    }

    //============================================================
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void Dump(this IHandlerGroup group, StringBuilder sb, int indent, object filter)
    {
        var handlerList = group.GetHandlerList(filter);
        // A null list means nothing is registered under that filter, so it is written with a count
        // of zero.
        if (null == handlerList)
        {
            sb.Indent(indent).AppendFormat("Filter: {0}, HandlerCount: 0\n", filter ?? "null");
            return;
        }

        sb.Indent(indent).AppendFormat("Filter: {0}, HandlerCount: {1}\n", filter ?? "null", handlerList.Count);

        foreach (var handler in handlerList)
        {
            sb.Indent(indent + 2).AppendLine(handler.Dump());
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void Dump(this IHandlerGroup group, StringBuilder sb, int indent)
    {
        var filters = group.Filters;
        // The count adds one for the null filter dumped after the loop, so a group with three
        // filters prints "FilterCount: 4".
        sb.Indent(indent).AppendLine("FilterCount: " + (filters.Count + 1));

        foreach (var filter in filters)
        {
            group.Dump(sb, indent, filter);
        }
        group.Dump(sb, indent, null);
    }

}

}
