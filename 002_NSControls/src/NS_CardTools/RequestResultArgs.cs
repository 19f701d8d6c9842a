/*
 * An event argument type that carries no data beyond EventArgs.
 */
using System;

namespace NS_CardTools
{
    public class RequestResultArgs : EventArgs
    {
    }
}
