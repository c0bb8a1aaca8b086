namespace Delegates
{
    // Delegates that return a value; the last type argument is the return type.
    public delegate R RetAction<R>();
    public delegate R RetAction<A, R>(A a);
    public delegate R RetAction<A, B, R>(A a, B b);
    public delegate R RetAction<A, B, C, R>(A a, B b, C c);
    public delegate R RetAction<A, B, C, D, R>(A a, B b, C c, D d);
}
