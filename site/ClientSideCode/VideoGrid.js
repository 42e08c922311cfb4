// The video grid of the observation and replay pages: one window per cell of the camera list's
// mode ("2x2" gives four). A window with a camera starts its stream through SourceCommandHandler
// and shows the stream's newest frame from FramesHandler; an empty window opens the video source
// selector for itself. Everything goes through the page's profile and the site's handlers.
function VideoGrid(profileXml, listName, isReplay, showTitles, names) {
    var grid = this;
    var profile = new DOMParser().parseFromString(profileXml, 'text/xml');
    var lists = profile.getElementsByTagName('CameraSettingsList');
    var list = null;
    listName = listName || '1x1';
    for (var i = 0; i < lists.length; i++) {
        if (isReplay || text(lists[i], 'Name') === listName) list = lists[i];
    }
    this.isReplay = isReplay;
    this.listName = list ? text(list, 'Name') : listName;
    this.mode = list ? text(list, 'ModeName') : this.listName;
    this.channelId = 'channel' + Math.floor(Math.random() * 1e9);
    this.streams = [];

    function text(element, name) {
        for (var child = element.firstChild; child; child = child.nextSibling) {
            if (child.nodeName === name) return child.textContent;
        }
        return '';
    }

    var slot = document.getElementById(videoControlSlotId);
    var modes = document.createElement('div');
    ['1x1', '2x2', '3x3'].forEach(function (mode) {
        modes.appendChild(grid.link(mode, function () {
            grid.send('SourceListCommandHandler.ashx?command=setmode&isReplay=' + isReplay + '&listName=' + mode + '&mode=' + mode, true);
        }));
    });
    slot.appendChild(modes);

    var cameras = list ? list.getElementsByTagName('CameraSettings') : [];
    var size = this.mode.split('x');
    var table = document.createElement('table');
    for (var row = 0, windowNumber = 0; row < +size[1]; row++) {
        var tr = table.insertRow(-1);
        for (var column = 0; column < +size[0]; column++, windowNumber++) {
            var cell = tr.insertCell(-1);
            var camera = null;
            for (var c = 0; c < cameras.length; c++) {
                if (+text(cameras[c], 'WindowNumber') === windowNumber) camera = cameras[c];
            }
            this.fillWindow(cell, windowNumber, camera, showTitles, names);
        }
    }
    slot.appendChild(table);

    var selects = document.getElementsByTagName('select');
    for (var s = 0; s < selects.length; s++) {
        var values = /QualityList/.test(selects[s].className) ? names.qualities : /FpsList/.test(selects[s].className) ? names.fps : null;
        for (var value in values) selects[s].options.add(new Option(values[value], value));
        if (list && values) selects[s].value = text(list.getElementsByTagName('Mode')[0], values === names.fps ? 'Fps' : 'Quality');
    }
    addEvent(window, 'pagehide', function () { navigator.sendBeacon('SourceCommandHandler.ashx?stopChannelId=' + grid.channelId); });
}

VideoGrid.prototype.link = function (title, onclick) {
    var a = document.createElement('a');
    a.href = '#';
    a.textContent = ' ' + title + ' ';
    a.onclick = function () { onclick(); return false; };
    return a;
};

// Sends a handler request; an answer starting with "Error:" is shown, else the page reloads when
// asked, and the answer goes to done.
VideoGrid.prototype.send = function (url, reload, done) {
    var request = new XMLHttpRequest();
    request.open('GET', url + '&t=' + new Date().getTime());
    request.onload = function () {
        if (request.responseText.indexOf('Error:') === 0) alert(request.responseText.substring(6));
        else if (reload) location.reload();
        else if (done) done(request.responseText);
    };
    request.send();
};

VideoGrid.prototype.fillWindow = function (cell, windowNumber, camera, showTitles, names) {
    var grid = this;
    var listQuery = '&isReplay=' + this.isReplay + '&listName=' + this.listName + '&windowNumber=' + windowNumber;
    if (!camera) {
        cell.appendChild(this.link(names.select, function () {
            location.href = 'videosourceselector.aspx?selectSourceWithRecords=' + grid.isReplay + listQuery;
        }));
        return;
    }
    var source = camera.getElementsByTagName('Camera')[0];
    var value = function (element, name) { return element.getElementsByTagName(name)[0].textContent; };
    if (showTitles) cell.appendChild(document.createTextNode(value(source, 'Name')));
    cell.appendChild(this.link('×', function () {
        grid.send('SourceListCommandHandler.ashx?command=removesource' + listQuery, true);
    }));
    var image = document.createElement('img');
    image.width = 320;
    image.height = 240;
    cell.appendChild(document.createElement('br'));
    cell.appendChild(image);

    var stream = { windowNumber: windowNumber, image: image };
    this.streams.push(stream);
    this.send('SourceCommandHandler.ashx?cameraGuid=' + value(source, 'Id') + '&cameraOwnerGuid=' + value(source, 'OwnerId') +
        '&cameraWriterGuid=' + value(source, 'SourceWriterId') + '&translate=' + !this.isReplay + '&replay=' + this.isReplay +
        '&mode=' + this.listName + '&quality=' + value(camera, 'Quality') + '&fps=' + value(camera, 'Fps') + '&resolution=640x480&framesperblock=10' +
        '&channelId=' + this.channelId + '&streamId=' + windowNumber + '&replayTime=' + encodeURIComponent(names.replayTime || ''), false, function (translationId) {
            stream.translationId = translationId;
            setInterval(function () { grid.showFrame(stream); }, 1000);
        });
};

// Shows the last frame of the stream's newest block.
VideoGrid.prototype.showFrame = function (stream) {
    this.send('FramesHandler.ashx?lastBlocksCount=1&channelId=' + this.channelId, false, function (list) {
        list.split('|').forEach(function (block) {
            var fields = block.split(';');
            if (fields[1] === String(stream.windowNumber)) {
                stream.image.src = 'FramesHandler.ashx?inline=true&translationId=' + fields[2] + '&frameNumber=' + fields[6] + '&t=' + new Date().getTime();
            }
        });
    });
};

// Keeps the quality and frame rate chosen beside the button for the camera list's mode.
VideoGrid.prototype.applyQuality = function (button) {
    var lists = button.parentNode.getElementsByTagName('select');
    this.send('SourceCommandHandler.ashx?mode=' + this.listName + '&replay=' + this.isReplay + '&quality=' + lists[lists.length - 2].value + '&fps=' + lists[lists.length - 1].value, true);
};

// Sends a replay command to every stream of the grid; "stop" with a time moves the replay there.
VideoGrid.prototype.replayCommand = function (command, replayTime) {
    var grid = this;
    this.streams.forEach(function (stream) {
        grid.send('SourceCommandHandler.ashx?replayCommand=' + command + '&translationId=' + stream.translationId + '&replayTime=' + encodeURIComponent(replayTime || ''), false, function () { });
    });
};
