/*
 * Turns a lambda such as () => obj.Field into a handle that reads and writes that field or
 * property through reflection. The constructor parses the expression once and stores the member,
 * its type and the evaluated owning object, so later Get and Set calls use that saved target. A
 * lambda whose body converts the second argument of a method call is also accepted. That form
 * marks the member for conversion through DelegateEx on every read and write.
 */
namespace Melvezo {
  using System;
  using System.Linq.Expressions;
  using System.Runtime.CompilerServices;

  public class MemberDesignator {
    public System.Reflection.MemberInfo MemberInfo;
    public System.Type MemberType;
    public object Target;
    public bool IsConcreteDelegate;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static MemberDesignator<T> Create<T>(
      Expression<Func<T>> exp) {
      return new MemberDesignator<T>(exp);
    }
  }

  public class MemberDesignator<T> : MemberDesignator {

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MemberDesignator(Expression<Func<T>> exp) {
      this.Parse(exp);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public T Get() {
      if (!this.IsConcreteDelegate) {
        return (T) this.MemberInfo.GetValue(this.Target);
      }

      object obj = this.MemberInfo.GetValue(this.Target);
      return DelegateEx.Convert<T>(obj);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Set(T value) {
      if (!this.IsConcreteDelegate) {
        this.MemberInfo.SetValue(this.Target, value);
      } else {
        object obj = DelegateEx.Convert(this.MemberType, value);
        this.MemberInfo.SetValue(this.Target, obj);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static implicit operator T (MemberDesignator<T> d) => d.Get();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Parse(Expression<Func<T>> exp) {
      Expression body = exp.Body;
      if (body.NodeType == ExpressionType.MemberAccess) {
        this.SetExpression(body as MemberExpression);
      } else {
        if (body.NodeType != ExpressionType.Convert) {
          throw new Exception("Invalid Expression: " + body.NodeType);
        }

        this.ParseConvert(body);
      }
    }

    /// <summary>
    /// Requires the converted operand to be a method call and takes its second argument as the
    /// member. The call therefore needs at least two arguments, or the indexer throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseConvert(Expression exp01) {
      UnaryExpression unaryExpression = exp01 as UnaryExpression;
      Expression operand = unaryExpression.Operand;
      if (operand.NodeType != ExpressionType.Call) {
        throw new Exception("Invalid Expression");
      }

      MethodCallExpression methodCallExpression = operand as MethodCallExpression;
      this.SetExpression((object) methodCallExpression.Arguments[1] as MemberExpression);
      this.IsConcreteDelegate = true;
    }

    /// <summary>
    /// A null owner expression means a static member, so Target stays null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetExpression(MemberExpression exp) {
      this.MemberInfo = exp.Member;
      this.MemberType = this.MemberInfo.GetFieldOrPropertyType();
      this.Target = exp.Expression == null ? (object) null : this.Evaluate(exp.Expression);
    }

    /// <summary>
    /// Walks the owner chain recursively. For () =&gt; local.A.B, the chain ends at a constant
    /// holding the captured-variable closure object. Evaluate reads local from that closure, then A
    /// from local, giving the object that owns B.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private object Evaluate(Expression e) {
      if (e is MemberExpression memberExpression) {
        object target = memberExpression.Expression == null ? (object) null : this.Evaluate(memberExpression.Expression);
        return memberExpression.Member.GetValue(target);
      }

      if (e is ConstantExpression constantExpression) {
        return constantExpression.Value;
      }

      throw new Exception("Evaluation failed.");
    }
  }
}
