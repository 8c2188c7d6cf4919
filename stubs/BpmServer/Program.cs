// Stand-in for the company's BPM server (OData v2 entity data service); written in issue 4.
class Program { static void Main() { } }
