/*
 * Two kinds of SQL value, String and Byte, numbered 0 and 1.
 */
namespace Libs {
    using System;

    public enum SQLType {
        String,
        Byte
    }
}
