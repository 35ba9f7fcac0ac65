/*
 * Turns an OPC URL into a server object chosen by its scheme, and walks a DA server's browse tree
 * to gather leaf items. GetServerForURL uses the XML factory for http and the COM factory for the
 * opcda, opcae, opchda and opcdx schemes. Browse recurses depth-first from a node and appends into
 * a list that the caller supplies.
 */
using System;
using System.Collections.Generic;
using Opc;
using Opc.Da;
namespace BelneLia.AlroNo
{
    public class Factory
    {
        public static Opc.Server GetServerForURL(Opc.URL url)
        {
            if (url == null) throw new ArgumentNullException("url");

            Opc.Server server = null;

            if (url.Scheme == "http")
            {
                server = new Opc.Da.Server(new OpcXml.Factory(), url);
            }
            else if (url.Scheme == "opcda")
            {
                server = new Opc.Da.Server(new OpcCom.Factory(), url);
            }
            else if (url.Scheme == "opcae")
            {
                server = new Opc.Ae.Server(new OpcCom.Factory(), url);
            }
            else if (url.Scheme == "opchda")
            {
                server = new Opc.Hda.Server(new OpcCom.Factory(), url);
            }
            else if (url.Scheme == "opcdx")
            {
                server = new Opc.Dx.Server(new OpcCom.Factory(), url);
            }
            else
            {
                // Any other scheme is rejected, with the scheme text as the exception message.
                throw new NotSupportedException(url.Scheme);
            }

            return server;
        }

        public static void Browse(Opc.Da.Server server, BrowseElement node,
        BrowseFilters filters, List<BrowseElement> items)
        {
            ItemIdentifier parentItemID = null;

            // Only a node of exactly the BrowseElement type gives a parent; a null node or a
            // subclass leaves parentItemID null, so browsing starts at the server root.
            if (node != null && node.GetType() == typeof(BrowseElement))
            {
                parentItemID = new Opc.ItemIdentifier(node.ItemPath, node.ItemName);
            }

            Opc.Da.BrowsePosition position = null;

            // Each batch of children is read in turn until the server returns no continuation
            // position.
            BrowseElement[] children = server.Browse(parentItemID, filters, out position);

            while (children != null)
            {
                foreach (BrowseElement child in children)
                {
                    // Leaf items go into the list; branches, and items that also have children,
                    // are browsed recursively and are not added themselves.
                    if (!child.HasChildren && child.IsItem)
                    {
                        items.Add(child);
                    }
                    else
                    {
                        Browse(server, child, filters, items);
                    }
                }

                children = (position != null) ? server.BrowseNext(ref position) : null;
            }
        }
    }
}
