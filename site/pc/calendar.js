// The pop-up of a DateTimeControl: a month of days to pick the date from, and the time lists of
// the control. DateTimeControl sets the fields (date, newDate, monthNames, DaysOfWeek, the ids of
// its elements, timeFormat as a .NET pattern, isLandscapeOrientation, onClose).
function DateTimeItem() {
}

DateTimeItem.prototype.element = function (id) {
    return document.getElementById(this.controlId + '_' + id);
};

// The time lists in use: set 1 in landscape orientation, else set 0.
DateTimeItem.prototype.lists = function () {
    var set = this.isLandscapeOrientation ? '1' : '0';
    return [this.element('HoursList' + set), this.element('MinList' + set), this.element('SecList' + set)];
};

DateTimeItem.prototype.show = function () {
    this.newDate = new Date(this.date.getTime());
    this.render();
    document.getElementById(this.panelId).style.display = 'block';
};

DateTimeItem.prototype.render = function () {
    var item = this, date = this.newDate;
    var lists = this.lists();
    lists[0].selectedIndex = date.getHours();
    lists[1].selectedIndex = date.getMinutes();
    lists[2].selectedIndex = date.getSeconds();

    var table = this.element('table2');
    while (table.rows.length) table.deleteRow(0);
    var title = table.insertRow(-1);
    var link = function (cell, text, onclick) {
        var a = document.createElement('a');
        a.href = '#';
        a.textContent = text;
        a.onclick = function (event) { event.stopPropagation(); onclick(); item.render(); return false; };
        cell.appendChild(a);
    };
    link(title.insertCell(-1), '<', function () { date.setMonth(date.getMonth() - 1); });
    var month = title.insertCell(-1);
    month.colSpan = 5;
    month.textContent = this.monthNames[date.getMonth()] + ' ' + date.getFullYear();
    link(title.insertCell(-1), '>', function () { date.setMonth(date.getMonth() + 1); });

    var names = table.insertRow(-1);
    for (var d = 0; d < 7; d++) names.insertCell(-1).textContent = this.DaysOfWeek[d];
    var day = new Date(date.getFullYear(), date.getMonth(), 1);
    var row = table.insertRow(-1);
    for (var blank = 0; blank < day.getDay(); blank++) row.insertCell(-1);
    for (; day.getMonth() === date.getMonth(); day.setDate(day.getDate() + 1)) {
        if (day.getDay() === 0 && day.getDate() > 1) row = table.insertRow(-1);
        var cell = row.insertCell(-1);
        if (day.getDate() === date.getDate()) cell.style.fontWeight = 'bold';
        (function (number) { link(cell, number, function () { date.setDate(number); }); })(day.getDate());
    }
};

DateTimeItem.prototype.setCurrentTime = function () {
    this.newDate = new Date();
    this.render();
};

DateTimeItem.prototype.okClick = function () {
    var lists = this.lists();
    this.newDate.setHours(lists[0].selectedIndex, lists[1].selectedIndex, lists[2].selectedIndex);
    this.date = new Date(this.newDate.getTime());
    document.getElementById(this.textFieldId).value = this.format(this.date);
    this.close();
};

DateTimeItem.prototype.cancelClick = function () {
    this.close();
};

DateTimeItem.prototype.close = function () {
    document.getElementById(this.panelId).style.display = 'none';
    if (this.onClose) this.onClose();
};

// Closes the pop-up on a click outside it and outside the button that opens it.
DateTimeItem.prototype.checkCalendarClosed = function (event) {
    var panel = document.getElementById(this.panelId);
    var button = document.getElementById(this.imageButtonId);
    if (panel.style.display !== 'none' && !panel.contains(event.target) && !button.contains(event.target)) this.close();
};

// Writes the date in the .NET pattern of timeFormat, e.g. "dd.MM.yyyy H:mm:ss".
DateTimeItem.prototype.format = function (date) {
    var parts = { yyyy: date.getFullYear(), MM: date.getMonth() + 1, M: date.getMonth() + 1, dd: date.getDate(), d: date.getDate(),
        HH: date.getHours(), H: date.getHours(), hh: date.getHours() % 12 || 12, h: date.getHours() % 12 || 12,
        mm: date.getMinutes(), m: date.getMinutes(), ss: date.getSeconds(), s: date.getSeconds(), tt: date.getHours() < 12 ? 'AM' : 'PM' };
    return this.timeFormat.replace(/yyyy|MM|M|dd|d|HH|H|hh|h|mm|m|ss|s|tt/g, function (token) {
        var value = String(parts[token]);
        return token.length === 2 && value.length === 1 ? '0' + value : value;
    });
};
