/*
 * Marker attribute that stores the Type passed to its constructor.
 */
using System;

namespace Cymetec {
public class MonoPInvokeCallbackAttribute : Attribute {
  private Type type;
  public MonoPInvokeCallbackAttribute( Type t ) {
    type = t;
  }
}
}
