using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Этот класс импортирует данные в формате Gedcom 5.5 находит семьи, персон, события, факты
    /// родства.
    /// </summary>
    public partial class GedcomImport
    {
        /// <summary>
        /// Этот метод дополняет информацию о персонне, связанной с записями типа
        /// NOTE. 
        /// </summary>
        /// <param name="family">Семья, с которой связаны заметки.</param>
        void ConnectNoteRecords(DataCollection family)
        {
            // A relationship is reached through each of its partners, so its notes are processed
            // once per partner. After the first pass the key is no longer in the text and nothing
            // more changes.
            foreach (Person p in family.PeopleCollection)
            {
                // Обработка истории персоны
                foreach (var note in noteIdMap)
                {
                    // HasStory is checked inside the note loop, so a person without a story still
                    // goes through every map entry, but nothing is changed.
                    if (p.HasStory)
                    {
                        // Replace swaps every occurrence of the note key in the text for the note
                        // text, so a story that cites the same note several times gets it at each
                        // place.
                        if (p.Story.GedcomImportStoryText.Contains(note.Key))
                            p.Story.GedcomImportStoryText = p.Story.GedcomImportStoryText.Replace(note.Key, note.Value);
                    }
                }

                // Обработка данных о имени персоны (включая цитаты)
                foreach (Name n in p.Names.Names)
                {
                    ConnectNameNoteRecords(n);
                }

                // Обработка фактов и их цитат
                foreach (Fact f in p.Facts)
                {
                    ConnectFactNoteRecords(f);
                }

                // Обработка данных связанных с процедурами LDS
                foreach (Fact f in p.LDSFacts)
                {
                    ConnectFactNoteRecords(f);
                }

                // Обработка данных о браке персоны
                foreach (SpouseRelationship s in p.SpouseRelationships)
                {
                    // Marriage and divorce are handled apart from s.Facts, and
                    // ConnectFactNoteRecords returns early for a missing event.
                    ConnectFactNoteRecords(s.Marriage);
                    ConnectFactNoteRecords(s.Divorce);

                    foreach (Fact f in s.Facts)
                    {
                        ConnectFactNoteRecords(f);
                    }

                    // Обработка фактов брака и их цитат
                    foreach (Fact f in s.LDSFacts)
                    {
                        ConnectFactNoteRecords(f);
                    }

                    // Обработка примечаний связи браков
                    foreach (var note in noteIdMap)
                    {
                        // Notes that are null are left null. Only text that contains a key is
                        // reassigned.
                        if (s.Note != null)
                        {
                            if (s.Note.Contains(note.Key))
                                s.Note = s.Note.Replace(note.Key, note.Value);
                        }
                    }
                }
            }  // end foreach for people

            // Обработка историй источников
            foreach (Source s in family.SourceCollection)
            {
                foreach (var note in noteIdMap)
                {
                    // A source keeps two note fields, the data note and the general note, and each
                    // one is searched for every key on its own.
                    if (s.DataNote != null)
                    {
                        if (s.DataNote.Contains(note.Key))
                            s.DataNote = s.DataNote.Replace(note.Key, note.Value);
                    }

                    if (s.Note != null)
                    {
                        if (s.Note.Contains(note.Key))
                            s.Note = s.Note.Replace(note.Key, note.Value);
                    }
                }                
            }

            // Обработка истории репозиториев
            foreach (Repository r in family.RepositoryCollection)
            {
                foreach (var note in noteIdMap)
                {
                    if (r.Note != null)
                    {
                        if (r.Note.Contains(note.Key))
                            r.Note = r.Note.Replace(note.Key, note.Value); 
                    }
                }
            }
        }  // end for method ConnectNoteRecords

        /// <summary>
        /// Методу передаётся ссылка на объект Fact, который содержит данные
        /// об определённом факте. Если в этом объекте имеется ссылка на 
        /// запись с примечанием, то это примечание связывается с соответствующим
        /// объектом Fact.
        /// </summary>
        /// <param name="f">Объект Fact, который содержит данные о факте жизни.
        /// </param>
        static void ConnectFactNoteRecords(Fact f)
        {           
            // Marriage or Divorce may be null for a couple without that event, and with an empty
            // map there is nothing to replace.
            if ((f == null) || (noteIdMap.Count == 0))
                return;

            // Обработка историй факта.
            foreach (var note in noteIdMap)
            {
                if (f.Note != null)
                {
                    if (f.Note.Contains(note.Key))
                        f.Note = f.Note.Replace(note.Key, note.Value);
                }
            }

            // Обработка данных связанных с ссылками на историю факта.
            foreach (Citation cit in f.Citations.Citations)
            {
                foreach (var note in noteIdMap)
                {
                    if (cit.Note != null)
                    {
                        if (cit.Note.Contains(note.Key))
                            cit.Note = cit.Note.Replace(note.Key, note.Value);
                    }
                }
            }
        }  // end method ConnectFactNoteRecords

        /// <summary>
        /// Методу передаётся ссылка на объект Name, который содержит данные
        /// об имени человека. Если в этом объекте имеется ссылка на 
        /// запись с примечанием, то это примечание связывается с соответствующим
        /// объектом Name.
        /// </summary>
        /// <param name="n">Объект Name, который содержит данные о имени человека.
        /// </param>
        static void ConnectNameNoteRecords(Name n)
        {
            // Unlike ConnectFactNoteRecords, n is not checked for null, so callers must pass a
            // real Name.
            if (noteIdMap.Count == 0)
                return;

            // Обработка ссылки на историю имени объекта Name.
            foreach (var note in noteIdMap)
            {
                if (n.Note != null)
                {
                    if (n.Note.Contains(note.Key))
                        n.Note = n.Note.Replace(note.Key, note.Value); 
                }
            }

            // Обработка данных связанных с ссылками на историю имени.
            foreach (Citation cit in n.Citations.Citations)
            {
                foreach (var note in noteIdMap)
                {
                    if (cit.Note != null)
                    {
                        if (cit.Note.Contains(note.Key))
                            cit.Note = cit.Note.Replace(note.Key, note.Value);
                    }
                }
            }
        }  // end method ConnectNameNoteRecords

        /// <summary>
        /// Этот метод сбрасывает все переменные до таких значений, которые требуются
        /// для начала работы метода.
        /// </summary>
        static void Reset()
        {
            // Удалить идентификаторы и ссылки GEDCOM и очистить списки и карты:
            personIdMap.Clear();
            // Every map is cleared so that ids from a previous file cannot be matched against
            // records in the next one.
            sourceIdMap.Clear();
            repositoryIdMap.Clear();
            noteIdMap.Clear();
            objectIdMap.Clear();
            families.Clear();
            familyIdMap.Clear();
            adopFamMap.Clear();
            adopPediMap.Clear();

            // Сбросить переменные загрузки.
            lineNumber = 0;
            // This must be true so that the first GetNextLine call reads the first line of the
            // file rather than reusing a line left over from an earlier import.
            readNewLine = true;
            gedcomFile = String.Empty;
        }  // end method Reset

        /// <summary>
        /// Метод загружает новую строку и обновляет номер текущей строки
        /// lineNumber. Если чтение новой строки было отложено, строка не читается,
        /// а признак readNewLine снова устанавливается, так что следующее
        /// обращение прочитает новую строку.
        /// </summary>
        static void GetNextLine()
        {
            // When readNewLine is false, the previous line was pushed back by MoveNextItem and is
            // processed again, so lineNumber is not advanced.
            if (readNewLine)
            {
                gedline.Parse(tr.ReadLine());
                // The counter rises only on a real read, so it always matches the line last taken
                // from tr.
                lineNumber++;
            }
            else
                readNewLine = true;
        }  // end method GetNextLine

        /// <summary>
        /// Этот метод сообщает, остались ли в текущем Gedcom-файле данные для чтения.
        /// </summary>
        /// <returns>Значение True, если в потоке остались непрочитанные символы.</returns>
        static bool CanSeek()
        {
            // Peek returns -1 once no characters remain, so this is false at the end of the
            // stream.
            return tr.Peek() >= 0;
        }  // end method CanSeek

        /// <summary>
        /// Двигается вперёд по файлу Gedcom. Если он возвращает False, это означает конец записи.
        /// </summary>
        /// <param name="level">Уровень.</param>
        /// <returns>Возвращает значение False, если уровень текущей строки больше заданного уровня.
        /// </returns>
        static bool MoveNextItem(int level)
        {
            // A deeper level still belongs to the current item, so false tells the caller to stay
            // inside it.
            if (gedline.Level > level)
                return false;

            // A level 0 line opens a new top-level record, so nextRecord is raised to tell the
            // caller to stop reading the current record.
            if (gedline.Level == 0)
            {
                nextRecord = true;
                return true;
            }

            // Any other level at or below the given one is left unread: clearing the flag makes
            // the next GetNextLine call skip reading and hand this same line back, so the caller
            // that handles this level sees it.
            readNewLine = false;
            return true;
        }  // end method MoveNextItem
    }
}
