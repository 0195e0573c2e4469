// Stand-in for Amazon DynamoDB (Amazon.DynamoDBv2): tables of items kept in aws.json, queried with key conditions, index order, Limit and Select COUNT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using ServiceStandIns;

namespace Amazon.DynamoDBv2
{
    public class AmazonDynamoDBException : AmazonServiceException
    {
        public AmazonDynamoDBException(string message, HttpStatusCode statusCode = HttpStatusCode.BadRequest) : base(message, statusCode)
        {
        }
    }

    public class Select
    {
        public static readonly Select ALL_ATTRIBUTES = new Select("ALL_ATTRIBUTES");
        public static readonly Select COUNT = new Select("COUNT");

        public string Value { get; private set; }

        private Select(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class AmazonDynamoDBClient : IDisposable
    {
        private static readonly Regex Condition = new Regex(@"^\s*(\w+)\s*(=|<=|>=|<|>)\s*(:\w+)\s*$");

        /// <summary>
        /// Both arguments are ignored; the real client signs requests with the credentials and
        /// sends them to the region's endpoint.
        /// </summary>
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback)
        {
            Run(request, callback, s =>
            {
                List<Dictionary<string, AttributeValue>> table = Table(s, request.TableName);
                List<Tuple<string, string, AttributeValue>> conditions = new List<Tuple<string, string, AttributeValue>>();
                // Only comparisons joined by AND are parsed; the real service also accepts BETWEEN
                // and begins_with and requires an equality on the partition key, which is not
                // checked here.
                foreach (string part in Regex.Split(request.KeyConditionExpression ?? "", @"\s+and\s+", RegexOptions.IgnoreCase))
                {
                    Match m = Condition.Match(part);
                    AttributeValue operand;
                    if (!m.Success || request.ExpressionAttributeValues == null || !request.ExpressionAttributeValues.TryGetValue(m.Groups[3].Value, out operand))
                    {
                        throw new AmazonDynamoDBException("Invalid KeyConditionExpression: " + part);
                    }
                    conditions.Add(Tuple.Create(m.Groups[1].Value, m.Groups[2].Value, operand));
                }
                IEnumerable<Dictionary<string, AttributeValue>> found = table.Where(item => conditions.All(c => item.ContainsKey(c.Item1) && Test(Compare(item[c.Item1], c.Item3), c.Item2)));
                // IndexName is never read: order comes from the attribute in the second condition,
                // and without one items keep insertion order, whereas the real service sorts by
                // the sort key of the table or named index.
                Tuple<string, string, AttributeValue> range = conditions.Skip(1).FirstOrDefault();
                if (range != null)
                {
                    Comparison<Dictionary<string, AttributeValue>> order = (a, b) => Compare(a[range.Item1], b[range.Item1]);
                    List<Dictionary<string, AttributeValue>> sorted = found.ToList();
                    sorted.Sort(request.ScanIndexForward ? order : (a, b) => order(b, a));
                    found = sorted;
                }
                if (request.Limit > 0) found = found.Take(request.Limit);
                List<Dictionary<string, AttributeValue>> items = found.Select(i => i.ToDictionary(p => p.Key, p => new AttributeValue { S = p.Value.S, N = p.Value.N })).ToList();
                bool countOnly = request.Select == Select.COUNT;
                return new QueryResponse { Items = countOnly ? new List<Dictionary<string, AttributeValue>>() : items, Count = items.Count, HttpStatusCode = HttpStatusCode.OK };
            });
        }

        public void PutItemAsync(PutItemRequest request, AmazonServiceCallback<PutItemRequest, PutItemResponse> callback)
        {
            Run(request, callback, s =>
            {
                List<Dictionary<string, AttributeValue>> table = Table(s, request.TableName);
                List<string> keys = s.tableKeys.ContainsKey(request.TableName) ? s.tableKeys[request.TableName] : request.Item.Keys.ToList();
                if (keys.Any(k => !request.Item.ContainsKey(k)))
                {
                    throw new AmazonDynamoDBException("One or more parameter values were invalid: Missing the key " + string.Join(", ", keys.Where(k => !request.Item.ContainsKey(k))));
                }
                table.RemoveAll(item => keys.All(k => item.ContainsKey(k) && Compare(item[k], request.Item[k]) == 0));
                table.Add(request.Item.ToDictionary(p => p.Key, p => new AttributeValue { S = p.Value.S, N = p.Value.N }));
                return new PutItemResponse { HttpStatusCode = HttpStatusCode.OK };
            });
        }

        public void DeleteItemAsync(DeleteItemRequest request, AmazonServiceCallback<DeleteItemRequest, DeleteItemResponse> callback)
        {
            Run(request, callback, s =>
            {
                List<Dictionary<string, AttributeValue>> table = Table(s, request.TableName);
                // Any item holding the given attribute values is removed, so a partial key can
                // delete several items; the real service requires exactly the full primary key.
                table.RemoveAll(item => request.Key.All(k => item.ContainsKey(k.Key) && Compare(item[k.Key], k.Value) == 0));
                return new DeleteItemResponse { HttpStatusCode = HttpStatusCode.OK };
            });
        }

        public void Dispose()
        {
        }

        private static void Run<TRequest, TResponse>(TRequest request, AmazonServiceCallback<TRequest, TResponse> callback, Func<AwsState, TResponse> work) where TResponse : class
        {
            ServiceCallbackRunner.Post(() =>
            {
                TResponse response = null;
                Exception error = null;
                try
                {
                    response = AwsState.Update(s =>
                    {
                        if (s.serviceDown) throw new AmazonDynamoDBException(s.failureMessage, HttpStatusCode.ServiceUnavailable);
                        return work(s);
                    });
                }
                catch (AmazonServiceException e)
                {
                    error = e;
                }
                if (callback != null) callback(new AmazonServiceResult<TRequest, TResponse>(request, response, error));
            });
        }

        private static List<Dictionary<string, AttributeValue>> Table(AwsState s, string name)
        {
            List<Dictionary<string, AttributeValue>> table;
            if (name == null || !s.tables.TryGetValue(name, out table))
            {
                throw new AmazonDynamoDBException("Requested resource not found: Table: " + name + " not found", HttpStatusCode.BadRequest);
            }
            return table;
        }

        private static int Compare(AttributeValue a, AttributeValue b)
        {
            if (a.N != null && b.N != null)
            {
                return decimal.Parse(a.N, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(b.N, CultureInfo.InvariantCulture));
            }
            return string.CompareOrdinal(a.S ?? a.N, b.S ?? b.N);
        }

        private static bool Test(int comparison, string op)
        {
            switch (op)
            {
                case "=": return comparison == 0;
                case "<": return comparison < 0;
                case "<=": return comparison <= 0;
                case ">": return comparison > 0;
                default: return comparison >= 0;
            }
        }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    /// <summary>
    /// Only the string and number kinds exist here; the real AttributeValue also carries binary,
    /// boolean, null, list, map and set kinds.
    /// </summary>
    public class AttributeValue
    {
        public string S { get; set; }
        public string N { get; set; }
    }

    public class QueryRequest
    {
        public string TableName { get; set; }
        public Select Select { get; set; }
        public string IndexName { get; set; }
        public string KeyConditionExpression { get; set; }
        public Dictionary<string, AttributeValue> ExpressionAttributeValues { get; set; }
        public bool ScanIndexForward { get; set; } = true;
        public int Limit { get; set; }
    }

    public class QueryResponse : AmazonWebServiceResponse
    {
        public List<Dictionary<string, AttributeValue>> Items { get; set; }
        public int Count { get; set; }
    }

    public class PutItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Item { get; set; }
    }

    public class PutItemResponse : AmazonWebServiceResponse
    {
    }

    public class DeleteItemRequest
    {
        public string TableName { get; set; }
        public Dictionary<string, AttributeValue> Key { get; set; }
    }

    public class DeleteItemResponse : AmazonWebServiceResponse
    {
    }
}
