/*
 * Returns the member name from a lambda such as x => x.Name. A value-type member is wrapped in a
 * conversion node because the lambda returns object, so that unary body is unwrapped first. Any
 * other body shape throws NotSupportedException.
 */
namespace draraLix.Linq.Expression
{
  using System;
  using System.Linq.Expressions;

  using draraLix.Resources;

  public static class ExpressionHelper
  {
    public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
    {
      if (expression.Body is UnaryExpression)
      {
        UnaryExpression unaryExpression = (UnaryExpression)expression.Body;
        MemberExpression memberExpression = (MemberExpression)unaryExpression.Operand;
        return memberExpression.Member.Name;
      }
      if (expression.Body is MemberExpression)
      {
        return ((MemberExpression)expression.Body).Member.Name;
      }
      throw new NotSupportedException(Messages.ExpressionHelper_ExpressionNotSupported);
    }
  }
}
