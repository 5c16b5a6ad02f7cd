/*
 * Shapes for client-query results: each QueryClientResultItem pairs one company record with a list
 * of contacts, and BWBQueryClientResult wraps one item with its company id. FormtQueryClientInfo
 * serializes a dictionary of these items, skipping null properties.
 */
using System.Collections.Generic;

namespace ZalvoLio.OutSide.BangWoBa.Model
{
    public class QueryClientResultItem_Client
    {
       public string companyid { get; set; }

        public string companyname { get; set; }

        public string updatetime { get; set; }
    }

    public class QueryClientResultItem_Linkman
    {
        public string cid { get; set; }

        public string crealname { get; set; }

        public string cmobile { get; set; }

        public string cremark { get; set; }
    }

    public class QueryClientResultItem
    {
        public QueryClientResultItem_Client company { get; set; }

        public List<QueryClientResultItem_Linkman> contactor { get; set; }
    }

    public class BWBQueryClientResult
    {
        public string companyid { get; set; }

        public QueryClientResultItem info { get; set; }
    }
}
