// Stand-in for the phone that hosts the app; written in issue 5.
class Program { static void Main() { } }
