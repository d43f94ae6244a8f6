/*
 * Builds a link from a base address plus query pairs, kept in the order added. Duplicate keys are
 * kept too, not replaced. Build escapes each key and value and joins them onto the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaZo.Services.Builders
{
    /// <summary>
    /// Builds a link with the query parameters that tell the web site where the user came from.
    /// </summary>
    public class MbUrlBuilder
    {
        private readonly string _baseUrl;
        private readonly List<KeyValuePair<string, string>> _queryParameters = new();

        public MbUrlBuilder(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Adds source=mbwin.
        /// </summary>
        public void AddSourceMbWin() => _queryParameters.Add(new("source", "mbwin"));

        public void AddMachineId(string machineId) => _queryParameters.Add(new("machineId", machineId));

        public void AddAdditionalQueryParameters(IDictionary<string, string> parameters) => _queryParameters.AddRange(parameters);

        public string Build()
        {
            // With no pairs, the base comes back unchanged with no '?'.
            if (_queryParameters.Count == 0)
                return _baseUrl;

            // A null value becomes an empty one, so a null machine id gives "machineId=". A space
            // is escaped as %20, so varID "a b" gives "varID=a%20b".
            var query = string.Join("&", _queryParameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            // If the base already has a query, the pairs are appended after '&'; otherwise a '?'
            // starts the query.
            return _baseUrl + (_baseUrl.Contains('?') ? "&" : "?") + query;
        }
    }
}
