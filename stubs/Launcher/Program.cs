// Starts the Android stand-in's host with the app's assembly: the host creates the app's
// Application and launcher activity, prints the screen and reads commands from standard input.
Android.Host.Run(typeof(Belvitra.Droid.App).Assembly);
