/*
 * Handler signature receiving a sender and a MessageBoxEventArgs.
 */
using System.Windows;


public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs args);
