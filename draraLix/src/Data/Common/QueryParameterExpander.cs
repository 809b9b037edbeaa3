/*
 * Implements IQueryParameterExpander by running a new QueryVariableExpander on each call.
 */
namespace draraLix.Data.Common
{
    public struct QueryParameterExpander: IQueryParameterExpander
    {
        public string ExpandParameters(string commandText, QueryParameterCollection parameters)
        {
            return new QueryVariableExpander(commandText, parameters).Expand();
        }
    }
}
