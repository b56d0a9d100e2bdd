/*
 * Reads a movie library XML file from the working directory and prints statistics. It prints the
 * number of movies, the total viewing time and the most-viewed movies. Main checks that the file
 * exists before ReadMovieLibXML loads and queries it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
 
namespace MovieLibReader
{
    class Program
    {
        static void ReadMovieLibXML(string movieFilePath, int topMoviesCount)
        {
            try
            {

                XDocument xmlDoc = XDocument.Load(movieFilePath);

                // Each movie's total time is its length multiplied by its view_count. For example,
                // length 120 and view_count 3 give 360 minutes. Non-numeric text makes int.Parse
                // throw FormatException.
                var lengthViewCountItems = xmlDoc.Root.Elements("movie").
                    Select(movieItem =>
                    {
                        return
                            int.Parse(movieItem.Element("length").Value)
                            *int.Parse(movieItem.Element("view_count").Value);
                    });


                // Keeps only movies whose first name element has org="1". It sorts them by
                // view_count, highest first, and formats each one as "name (views)".
                var moviesTimesSorted = xmlDoc.Root.Elements("movie").
                    Where(movieItem => movieItem.Element("name_list").Element("name").Attribute("org").Value == "1").
                    OrderByDescending(movieItem => int.Parse(movieItem.Element("view_count").Value)).
                    Select(movieItem =>
                    {
                        return
                            movieItem.Element("name_list").Element("name").Value
                            +" ("
                            +movieItem.Element("view_count").Value
                            + ")";
                    });


                // Count enumerates the lazy query, and Sum enumerates it again.
                int count = lengthViewCountItems.Count();
                
                Console.WriteLine("Всього фiльмiв: {0}", count);

                int moviesTotalMinutes = lengthViewCountItems.Sum();

                // A total of 44640 minutes gives 744 hours, 31 days and 1 month, since a month
                // here is 31 days. Each value is rounded to one decimal place.
                float moviesTotalHours = moviesTotalMinutes / 60f;
                moviesTotalHours = (float) Math.Round(moviesTotalHours, 1);

                float moviesTotalDays = moviesTotalMinutes / 60f / 24f;
                moviesTotalDays = (float)Math.Round(moviesTotalDays, 1);

                float moviesTotalMonths = moviesTotalMinutes / 60f / 24f / 31f;
                moviesTotalMonths = (float)Math.Round(moviesTotalMonths, 1);
    
                Console.WriteLine();
                Console.WriteLine("Часу витрачено: {0} хв., {1} год., {2} дн., {3} мiс.", moviesTotalMinutes, moviesTotalHours, moviesTotalDays, moviesTotalMonths);

                Console.WriteLine();
                Console.WriteLine("Топ {0} фiльмiв за кiлькiстю переглядiв:", topMoviesCount);
                Console.WriteLine();

                string[] timeItems = moviesTimesSorted.ToArray();
                int timeItemsLen = moviesTimesSorted.Count();

                // The guard lets a library with fewer matching movies than topMoviesCount print
                // only the lines it has.
                for (int i = 0; i < topMoviesCount; i++)
                {
                    if (i < timeItemsLen)
                    {
                        Console.WriteLine("{0}. {1}", i + 1, timeItems[i]);
                    }
                }
 
            }
            catch (XmlException xmlErEx)
            {
                // Only malformed XML is caught. The parser's line and column are reported here.
                Console.WriteLine("Помилка файлу, рядок {0} позицiя {1}.", xmlErEx.LineNumber, xmlErEx.LinePosition);

            }
 
        }

        static void Main(string[] args)
        {
            string xmlFormatMovieFilePath = "MovieLibrary.xml";

            // The relative path is resolved against the current directory.
            if (File.Exists(xmlFormatMovieFilePath))
            {
                ReadMovieLibXML(xmlFormatMovieFilePath, 10);
            }
            else
            {
                Console.WriteLine("Файл \"{0}\" не знайдено", xmlFormatMovieFilePath);
            }

            Console.WriteLine();
            Console.WriteLine("Натиснiть будь-яку клавiшу для виходу...");
            // Waits for Enter so the console output stays visible.
            Console.ReadLine();
        }
    }
}
